/*
 * Exposes checkout operations over the tech data repository: listing checkouts, creating one for
 * an object, and driving an existing checkout through connect, disconnect, save, check-in, cancel
 * and adding further objects. Each id-based action first looks the checkout up and returns a 404
 * problem when it is missing, then delegates to the checkout object and returns 204. An object
 * counts as held when its CheckoutId is non-zero. Creation refuses such an object with 422, while
 * adding refuses it unless it already belongs to the target checkout.
 */
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using System.Net.Mime;
using System.Text;

namespace Welletec.Vertical.Web.Server;

[Route("/api")]
[ApiController]
[Authorize]
[SwaggerTag("Checkouts")]
internal class CheckoutsController : ControllerBase
{
    private readonly ITechDataRepository _Repository;

    public CheckoutsController(ITechDataRepository repository)
    {
        _Repository = repository;
    }

    [HttpPost("checkouts/get-all")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IList<TechCheckoutDto>>> GetAll(CancellationToken cancellationToken)
    {
        var checkouts = await _Repository.Checkouts.GetAll(cancellationToken);
        // Each repository item is mapped to its DTO and collected into a list to satisfy IList;
        // with no checkouts the response is an empty JSON array.
        return checkouts.Select(item => item.ToDto()).ToList();
    }

    [HttpPost("checkouts/create")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    [ProducesResponseType(typeof(ProblemDetails), 422)]
    public async Task<ActionResult<TechCheckoutDto>> Create([FromBody] CreateCheckoutRequestDto request, CancellationToken cancellationToken)
    {
        // The object is resolved first, so a missing object yields 404 before any checkout is
        // created.
        var obj = await _Repository.Objects.GetById(request.ObjectId, cancellationToken);
        if (obj == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        // Zero means the object is free; any other value means another checkout already holds it,
        // so a second checkout is refused with 422.
        if (obj.CheckoutId != 0)
        {
            return Problem(string.Empty, statusCode: 422);
        }

        // The checkout is created before the name is computed and applied, so if Rename throws,
        // the checkout already exists under whatever name Create gave it.
        var checkout = await _Repository.Checkouts.Create(obj, cancellationToken);

        string newCheckoutName = CreateCheckoutName(request.Description, obj);

        await checkout.Rename(newCheckoutName, cancellationToken);

        var result = checkout.ToDto();

        // The description is set explicitly so the response carries the generated name, whatever
        // ToDto read from the checkout object.
        result.Description = newCheckoutName;

        return result;
    }

    [HttpPost("checkouts/{id:int}/connect")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    public async Task<ActionResult> Connect([FromRoute] int id, CancellationToken cancellationToken)
    {
        var checkout = await _Repository.Checkouts.GetById(id, cancellationToken);
        if (checkout == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        // Connect, disconnect, check-in, save and cancel all share this shape: a 404 problem with
        // an empty detail for an unknown id, otherwise one awaited call on the checkout and then
        // 204.
        await checkout.Connect(cancellationToken);

        return NoContent();
    }

    [HttpPost("checkouts/{id:int}/disconnect")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    public async Task<ActionResult> Disconnect([FromRoute] int id, CancellationToken cancellationToken)
    {
        var checkout = await _Repository.Checkouts.GetById(id, cancellationToken);
        if (checkout == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        await checkout.Disconnect(cancellationToken);

        return NoContent();
    }

    [HttpPost("checkouts/{id:int}/checkin")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult> CheckIn([FromRoute] int id, CancellationToken cancellationToken)
    {
        var checkout = await _Repository.Checkouts.GetById(id, cancellationToken);
        if (checkout == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        await checkout.ApplyChanges(cancellationToken);

        return NoContent();
    }

    [HttpPost("checkouts/{id:int}/save")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult> SaveChanges([FromRoute] int id, CancellationToken cancellationToken)
    {
        var checkout = await _Repository.Checkouts.GetById(id, cancellationToken);
        if (checkout == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        await checkout.SaveChanges(cancellationToken);

        return NoContent();
    }

    [HttpPost("checkouts/{id:int}/cancel")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult> CancelCheckOut([FromRoute] int id, CancellationToken cancellationToken)
    {
        var checkout = await _Repository.Checkouts.GetById(id, cancellationToken);
        if (checkout == null)
        {
            return Problem(string.Empty, statusCode: 404);
        }

        await checkout.RejectChanges(cancellationToken);

        return NoContent();
    }

    [HttpPost("checkouts/{id:int}/add-object")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult> AddObjectToCheckout([FromRoute] int id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
    {
        var checkout = await _Repository.Checkouts.GetById(id, cancellationToken);
        if (checkout == null)
        {
            // This action, unlike the others, fills the problem detail from resource strings, so
            // the client gets a readable reason.
            return Problem(Resources.NotFoundCheckOutById, statusCode: 404);
        }

        var obj = await _Repository.Objects.GetById(data.Id, cancellationToken);
        if (obj == null)
        {
            return Problem(Resources.NotFoundObjectById, statusCode: 404);
        }

        if (obj.CheckoutId != 0)
        {
            // Adding an object that is already in this checkout succeeds without changes, so
            // repeating the call is harmless.
            if (obj.CheckoutId == id)
            {
                return NoContent();
            }
            // The object's asynchronous display text is preferred, and Name is used when that text
            // is null; the result is inserted into the message naming the lock.
            string objTitle = await obj.ToStringAsync() ?? obj.Name;
            return Problem(string.Format(Resources.ObjectLockInAnotherCheckout, objTitle), statusCode: 422);
        }

        // Only the object's id is passed; the lookup above serves the existence and lock checks.
        await checkout.AddObject(obj.Id, cancellationToken);

        return NoContent();
    }

    /// <summary>
    /// Joins the optional description followed by a comma, the version (only for versioned types)
    /// and the type name in parentheses, with single spaces between parts. With description "Fix",
    /// version "B" and type "Part" the result is "Fix, B (Part)". With no description it is "B
    /// (Part)", and if the type is also unversioned it is just "(Part)". A null description is
    /// treated like an empty one.
    /// </summary>
    private static string CreateCheckoutName(string description, ITechObject obj)
    {
        var sb = new StringBuilder();
        if (!string.IsNullOrEmpty(description))
        {
            sb.Append(description + ",");
        }
        if (obj.Type.IsVersioned)
        {
            if (sb.Length > 0)
            {
                sb.Append(' ');
            }
            sb.Append(obj.Version);
        }
        if (sb.Length > 0)
        {
            sb.Append(' ');
        }
        sb.Append('(').Append(obj.Type.Name).Append(')');

        return sb.ToString();
    }
}
