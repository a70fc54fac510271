using Microsoft.AspNetCore.Mvc.Formatters;

namespace Welletec.Vertical.Web.Server;

//класс для отправки контроллеру данных из тела запроса, для которых ожидается формат text/plain
internal class TextPlainInputFormatter: InputFormatter
{
    private const string CONTENT_TYPE = "text/plain";

    public TextPlainInputFormatter() {
        SupportedMediaTypes.Add(CONTENT_TYPE);
    }

    public override async Task<InputFormatterResult> ReadRequestBodyAsync (InputFormatterContext context)
    {
        var request = context.HttpContext.Request;
        // Disposing the reader also disposes the request body stream; the whole body is read into
        // memory.
        using var reader = new StreamReader(request.Body);
        return await InputFormatterResult.SuccessAsync(await reader.ReadToEndAsync());
    }

    /// <summary>
    /// Determines whether this <see cref="TextPlainInputFormatter"/> can read a request
    /// body of the specified type sent with the specified content type.
    /// </summary>
    /// <param name="context">The <see cref="InputFormatterContext"/>.</param>
    /// <returns><see langword="true"/> if formatter supports the content type and type, otherwise <see langword="false"/>.</returns>
    public override bool CanRead(InputFormatterContext context) => context.HttpContext.Request.ContentType?.StartsWith(CONTENT_TYPE) ?? false;

}
