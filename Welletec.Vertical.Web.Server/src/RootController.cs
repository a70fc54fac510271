namespace Welletec.Vertical.Web.Server;

using System.Reflection;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Web.Server.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

/// <summary>
/// Root controller for server which provides basic methods.
/// </summary>
[Microsoft.AspNetCore.Mvc.Route("/api")]
[ApiController]
[SwaggerTag("Root")]
internal class RootController : ControllerBase
{
    private readonly IServerConfig _ServerConfig;

    /// <summary>
    /// Initializes a new instance of the <see cref="RootController"/> class.
    /// </summary>
    /// <param name="serverConfig">Server configuration.</param>
    public RootController(IServerConfig serverConfig)
    {
        _ServerConfig = serverConfig;
    }

    /// <summary>
    /// Method to get server description.
    /// </summary>
    /// <response code="200">Success.</response>
    [HttpGet("description")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public ActionResult<ServerDescriptionExDto> GetDescription()
    {
        var result = new ServerDescriptionExDto
        {
            Identifier = _ServerConfig.Identifier,
            Version = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? string.Empty,
            ProductId = Globals.VerticalId,
            CommonServerAddress = _ServerConfig.CommonServer.RemoteAddress,
        };

        return Ok(result);
    }
}
