/*
 * Provides one endpoint that updates the controlled parameters carried by a link whose second
 * object must be a control operation, inside the technology that the repository context points to.
 * The repository model writes constant type names into the two tagged fields when the controller
 * is constructed. Those names are then used to check object types. The technology's template kind
 * decides whether the update is refused and which renumbering routine runs after the batch update.
 */
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using System.Net.Mime;

namespace Welletec.Vertical.Web.Server;

[Route("/api/controlled-parameters")]
[ApiController]
[Authorize]
[SwaggerTag("Controlled parameters")]
internal class ControlledParametersController : ControllerBase
{
    private readonly ITechDataRepository _Repository;

    /// <summary>
    /// Both fields start empty and get their values from FillConstantFieldsValues in the
    /// constructor, before any action reads them.
    /// </summary>
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
    [TechConstant]
    private readonly string _CONTROL_PARAM_CONTROL_OPERATION_TYPE = string.Empty;

    public ControlledParametersController(ITechDataRepository repository)
    {
        _Repository = repository;

        _Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    [HttpPost("update")]
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    [ProducesResponseType(typeof(ProblemDetails), 422)]
    public async Task<ActionResult> Update([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromBody] UpdateControlledParametersRequestDto data, CancellationToken cancellationToken)
    {
        var link = await _Repository.ObjectsLinks.GetById(data.LinkId, cancellationToken);
        if (link == null)
        {
            return Problem(Resources.NotFoundLinkById, statusCode: 404);
        }

        // The link's second object must be a control operation; otherwise the request is refused
        // with 422 before any lookup of the technology.
        if (!link.Object2.IsInstanceOf(_CONTROL_PARAM_CONTROL_OPERATION_TYPE))
        {
            return Problem(Resources.ThisObjectIsNotControlOperation, statusCode: 422);
        }

        // The technology is taken from the repository context, not from the request body.
        var technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
        if (technology == null)
        {
            return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
        }

        // A technology that is not of the common technology type skips the template lookup and
        // stays not templated.
        var templatedType = TechTemplatedType.NotTemplated;
        if (technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
        {
            templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            // A Del template kind rejects the update with 422 before anything is changed.
            if (templatedType == TechTemplatedType.Del)
            {
                return Problem(Resources.CantUpdateControlledParametersInSingleTechnology, statusCode: 422);
            }
        }

        try
        {
            await _Repository.BatchOperations.UpdateControlledParameters(technology, templatedType, link, cancellationToken);
            // A prototype technology is renumbered through the template manager for the whole
            // technology; in every other case the control operation renumbers its own children
            // with the request filter.
            if (templatedType == TechTemplatedType.Prototype)
            {
                await _Repository.TemplateManager.RenumerateChildrenInPrototypeTechnology(technology, link.Object2, data.Filter, cancellationToken);
            }
            else
            {
                await link.Object2.RenumerateChildren(data.Filter, cancellationToken);
            }
        }
        catch (Exception ex)
        {
            // An exception from either step becomes a problem response with the exception message
            // and Problem's default status of 500. Because the renumbering step comes second, the
            // batch update may already have been applied when that step throws.
            return Problem(ex.Message);
        }

        return Ok();
    }
}
