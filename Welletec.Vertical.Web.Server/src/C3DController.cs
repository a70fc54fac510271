/*
 * Exposes three POST endpoints that drive a remote viewing session, identified by the route GUID,
 * for one model document. Each endpoint builds the same session input: the route id as Uuid,
 * cleaning enabled, and a single model path built from the body's id and the current database
 * name. It hands that input to the injected client's secondary view API. Open fetches the
 * document's file before registering the session, update re-sends the session, and close deletes
 * it. All three return 204 with no body.
 */
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Loodsman;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using System.Net.Mime;
using System.Text;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// The guid constraint means a route segment that does not parse as a GUID matches no action, so
/// routing answers 404, although the action receives the id as a string.
/// </summary>
[Route("/api/c3d/sessions/{id:guid}")]
[ApiController]
[Authorize]
[SwaggerTag("C3d sessions")]
internal class C3DController : ControllerBase
{
    private readonly LoodsmanClient _LoodsmanClient;

    public C3DController(LoodsmanClient loodsmanClient)
    {
        _LoodsmanClient = loodsmanClient;
    }

    [HttpPost("open")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    public async Task<ActionResult> OpenSession([FromRoute] string id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
    {
        var session = new C3dSessionInputDto
        {
            Uuid = id,
            WithCleaning = true,
            Models = [GetC3DFileName(data.Id)]
        };

        // This call is awaited before the session call, so if it throws, the exception propagates
        // and no session is registered.
        await _LoodsmanClient.SecondaryView.FileAsync(data.Id, false, cancellationToken);
        await _LoodsmanClient.SecondaryView.UpdateC3dSessionAsync(session, cancellationToken);

        return NoContent();
    }

    [HttpPost("update")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    public async Task<ActionResult> UpdateSession([FromRoute] string id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
    {
        var session = new C3dSessionInputDto
        {
            Uuid = id,
            WithCleaning = true,
            Models = [GetC3DFileName(data.Id)]
        };

        await _LoodsmanClient.SecondaryView.UpdateC3dSessionAsync(session, cancellationToken);

        return NoContent();
    }

    [HttpPost("close")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    public async Task<ActionResult> CloseSession([FromRoute] string id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
    {
        var session = new C3dSessionInputDto
        {
            Uuid = id,
            WithCleaning = true,
            Models = [GetC3DFileName(data.Id)]
        };

        // Closing sends the full session description, model list included, not just the session
        // id.
        await _LoodsmanClient.SecondaryView.DeleteC3dSessionAsync(session, cancellationToken);

        return NoContent();
    }

    private string GetC3DFileName(int id) => $"local://{Convert.ToBase64String(Encoding.UTF8.GetBytes(HttpContext.GetDatabaseName()))}/{id}.c3d";
}
