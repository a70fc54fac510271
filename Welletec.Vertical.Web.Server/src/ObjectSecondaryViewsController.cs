/*
 * Serves read-only queries over a stored object's secondary views, all as POST routes under the
 * object's id. Each action first loads the object from the repository and answers 404 when it is
 * missing. The list, current and by-id actions also answer 422 unless the object's type is a
 * document, while the content action skips that check. Views come from the object's SecondaryViews
 * collection and are returned as DTOs, except content, which is sent as raw bytes.
 */
namespace Welletec.Vertical.Web.Server;

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Welletec.Common.Web.Swagger;

/// <summary>
/// Object secondary views controller.
/// </summary>
[Microsoft.AspNetCore.Mvc.Route("/api/objects/{id:int}/secondary-views")]
[ApiController]
[Authorize]
[SwaggerTag("Object secondary views")]
public class ObjectSecondaryViewsController : ControllerBase
{
    /// <summary>
    /// Shared by every action and set once in the constructor.
    /// </summary>
    private readonly ITechDataRepository _Repository;

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectSecondaryViewsController"/> class.
    /// </summary>
    /// <param name="repository">Tech data repository.</param>
    public ObjectSecondaryViewsController(ITechDataRepository repository)
    {
        _Repository = repository;
        // Has to run after the assignment above because it reads the model through the repository;
        // the controller itself is passed so the model's constants can be applied to its fields.
        _Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    /// <summary>
    /// Method to get all object secondary views.
    /// </summary>
    [HttpPost("get-all")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
    public async Task<ActionResult<IReadOnlyList<TechSecondaryViewDto>>> GetAll([Microsoft.AspNetCore.Mvc.FromRoute] int id, CancellationToken cancellationToken)
    {
        // Uses the route id; a null result means no object has that id.
        ITechObject? obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            // The detail is an empty string, so only the 404 status reports the missing object.
            return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
        }

        // Secondary views are served only for document-type objects; any other type gets 422
        // rather than an empty list.
        if (!obj.Type.IsDocument)
        {
            return Problem(Resources.ThisObjectIsNotDocument, statusCode: StatusCodes.Status422UnprocessableEntity);
        }

        // Every view is mapped in the order GetAll returns them; an object with no views gets an
        // empty list with 200.
        var dtos = (await obj.SecondaryViews.GetAll(cancellationToken)).Select(item => item.ToDto()).ToList();

        return dtos;
    }

    /// <summary>
    /// Method to get current secondary view of the object.
    /// </summary>
    [HttpPost("get-current")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
    public async Task<ActionResult<TechSecondaryViewDto>> GetCurrent([Microsoft.AspNetCore.Mvc.FromRoute] int id, CancellationToken cancellationToken)
    {
        ITechObject? obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
        }

        if (!obj.Type.IsDocument)
        {
            return Problem(Resources.ThisObjectIsNotDocument, statusCode: StatusCodes.Status422UnprocessableEntity);
        }

        // The current view is the last view with no ParentId, so the result depends on GetAll's
        // order. For example, root views A and B and a child C of B, listed A, B, C, give B; a
        // child view is never chosen.
        var currentView = (await obj.SecondaryViews.GetAll(cancellationToken)).LastOrDefault(item => !item.ParentId.HasValue);
        if (currentView == null)
        {
            // When there is no root view the answer is 204 with no body, not 404, since the object
            // itself exists.
            return NoContent();
        }

        return currentView.ToDto();
    }

    /// <summary>
    /// Method to get object secondary view by identifier.
    /// </summary>
    [HttpPost("get-by-id")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
    public async Task<ActionResult<TechSecondaryViewDto>> GetById([Microsoft.AspNetCore.Mvc.FromRoute] int id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
    {
        ITechObject? obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
        }

        if (!obj.Type.IsDocument)
        {
            return Problem(Resources.ThisObjectIsNotDocument, statusCode: StatusCodes.Status422UnprocessableEntity);
        }

        // The view id comes from the request body, not the route, and the lookup goes through this
        // object's own SecondaryViews collection.
        ITechSecondaryView? view = await obj.SecondaryViews.GetById(data.Id, cancellationToken);
        if (view == null)
        {
            // A missing view also gets 404 with an empty detail, the same answer as a missing
            // object, so the status alone does not say which one was absent.
            return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
        }

        return view.ToDto();
    }

    /// <summary>
    /// Method to get secondary view content.
    /// </summary>
    [HttpPost("{viewId:int}/get-content")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult> GetContent([Microsoft.AspNetCore.Mvc.FromRoute] int id, [Microsoft.AspNetCore.Mvc.FromRoute] int viewId, CancellationToken cancellationToken)
    {
        // Unlike the other actions, this one has no document-type check, so any existing object
        // goes on to the view lookup.
        ITechObject? obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
        }

        // Here the view id is taken from the route segment viewId.
        ITechSecondaryView? view = await obj.SecondaryViews.GetById(viewId, cancellationToken);
        if (view == null)
        {
            return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
        }

        // The bytes from GetContent are fully awaited and then sent as a generic binary file
        // response.
        return new FileContentResult(await view.GetContent(cancellationToken), "application/octet-stream");
    }
}
