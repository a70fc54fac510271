// Stand-in for the maker's outside library Welletec.Common.Web (namespace Welletec.Common.Web.Extensions): serving the
// common assets folder.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;

namespace Welletec.Common.Web.Extensions;

/// <summary>
/// Request pipeline helpers.
/// </summary>
public static class ApplicationBuilderExtensions
{
    /// <summary>
    /// Serves the files of the folder as static files under the request path.
    /// </summary>
    public static IApplicationBuilder UseCommonAssets(this IApplicationBuilder app, string path, string requestPath) =>
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(path),
            RequestPath = new PathString(requestPath),
        });
}
