using System.Text.Json;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Binds a [FromHeader] <see cref="TechDataContextDto"/> from the header's JSON text; a missing or empty header gives an
/// empty context, as in <see cref="TechDataRepository"/>.
/// </summary>
internal class TechDataContextModelBinder : IModelBinder, IModelBinderProvider
{
    public IModelBinder? GetBinder(ModelBinderProviderContext context) =>
        context.Metadata.ModelType == typeof(TechDataContextDto) && context.BindingInfo.BindingSource == BindingSource.Header ? this : null;

    public Task BindModelAsync(ModelBindingContext bindingContext)
    {
        var value = bindingContext.HttpContext.Request.Headers[bindingContext.BinderModelName ?? bindingContext.ModelName].ToString();
        var context = string.IsNullOrEmpty(value) ? null : JsonSerializer.Deserialize<TechDataContextDto>(value);
        bindingContext.Result = ModelBindingResult.Success(context ?? new TechDataContextDto());
        return Task.CompletedTask;
    }
}
