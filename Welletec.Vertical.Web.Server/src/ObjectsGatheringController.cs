/*
 * Adds gathering links from a set of source links onto a target object, through a POST under the
 * object's children route. The single action checks, in this order, the requested action type, the
 * repository's context object, the technology template kind, the link type, the target object and
 * the source links, and answers 404 or 422 at the first failure. For each source link it looks for
 * an existing direct link of the target to the same second object with the requested link type. It
 * then calls the gathering manager, or the template manager for templated technologies. Each
 * result becomes one or more response items, and an exception during this work becomes a 422 that
 * carries the exception message.
 */
namespace Welletec.Vertical.Web.Server;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

/// <summary>
/// Objects gathering controller.
/// </summary>
[Microsoft.AspNetCore.Mvc.Route("/api/objects/{id:int}/children")]
[ApiController]
[Authorize]
[SwaggerTag("Objects gathering")]
public class ObjectsGatheringController : ControllerBase
{
    /// <summary>
    /// Used for every lookup and for both the gathering manager and the template manager.
    /// </summary>
    private readonly ITechDataRepository _Repository;

    /// <summary>
    /// Marked as a tech constant so that the constructor's FillConstantFieldsValues(this) call can
    /// set it; it names the object type that AddGathering looks up to test the context object.
    /// </summary>
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectsGatheringController"/> class.
    /// </summary>
    /// <param name="repository">Tech data repository.</param>
    public ObjectsGatheringController(ITechDataRepository repository)
    {
        _Repository = repository;
        // Must follow the assignment above because the model is read from the repository;
        // _COMMON_TECHNOLOGY_TYPE depends on this call having run.
        _Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    [HttpPost("add-gathering")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
    public async Task<ActionResult<IReadOnlyList<AddGatheringResponseDto>>> AddGathering([Microsoft.AspNetCore.Mvc.FromHeader(Name = "tech-data-context")] TechDataContextDto context, [Microsoft.AspNetCore.Mvc.FromRoute] int id, [FromBody] AddObjectsGatheringRequestDto data, CancellationToken cancellationToken)
    {
        // Rejects numeric values that are not members of GatheringActionType before anything is
        // loaded, since the value is later cast to that enum for the managers.
        if (!Enum.IsDefined(typeof(GatheringActionType), data.GatheringAction))
        {
            return Problem(Resources.WrongGatherActionType, statusCode: StatusCodes.Status422UnprocessableEntity);
        }

        // The context object comes from the repository's context, not from the route id, and its
        // type decides which manager handles the gathering.
        var contextObj = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
        if (contextObj == null)
        {
            return Problem(Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
        }

        // If the model has no type with this name, commonTechnologyType is null, templatedType
        // stays NotTemplated and the gathering manager is used.
        var commonTechnologyType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
        var templatedType = TechTemplatedType.NotTemplated;
        if (commonTechnologyType != null && contextObj.Type.IsDerivedFrom(commonTechnologyType))
        {
            // ByTemplate is refused outright; any result other than NotTemplated sends the work to
            // the template manager in the loop below.
            templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(contextObj, cancellationToken);
            if (templatedType == TechTemplatedType.ByTemplate)
            {
                return Problem(Resources.UnsupportedGatheringPrototype, statusCode: StatusCodes.Status422UnprocessableEntity);
            }
        }

        var linkType = _Repository.Model.LinksTypes.GetById(data.LinkTypeId);
        if (linkType == null)
        {
            return Problem(Resources.NotFoundLinkTypeById, statusCode: StatusCodes.Status404NotFound);
        }

        var obj = await _Repository.Objects.GetById(id, cancellationToken);
        if (obj == null)
        {
            return Problem(Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
        }

        // All requested source link ids are loaded in one batch. The request fails only when none
        // is found, so a partial match goes on with just the links that were found.
        var sourceLinks = await _Repository.ObjectsLinks.GetByIds(data.SourceLinks.Select(item => item.LinkId).ToList(), cancellationToken);
        if (!sourceLinks.Any())
        {
            return Problem(Resources.NotFoundLinkById, statusCode: StatusCodes.Status404NotFound);
        }

        // Stays null when no names are sent, and then attribute values are not loaded; names that
        // match no type are dropped, so the list can end up empty.
        List<ITechAttributeType>? attribTypes = null;
        if (data.AttributesNames != null)
        {
            attribTypes = _Repository.Model.AttributesTypes.Where(item => data.AttributesNames.Contains(item.Name)).ToList();
        }

        try
        {
            var results = new List<AddGatheringResponseDto>();

            // Attribute values for all source links are loaded in one call and split per link
            // inside the loop.
            var attributesValues = attribTypes != null ? await _Repository.BatchOperations.GetLinksAttributesValues(sourceLinks, attribTypes, cancellationToken) : null;
            // The target's direct links are fetched once and then searched for each source link.
            var allObjectLinks = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Direct, cancellationToken);
            foreach (var link in sourceLinks)
            {
                // An existing link matches when it has the same second object as the source link
                // and the requested link type; when none matches, null is passed to the manager as
                // is.
                var obj2Link = allObjectLinks.FirstOrDefault(item => item.Object2.Id == link.Object2.Id && item.ObjectsTypesLink.LinkType.Id == linkType.Id);
                // Takes the source path from the request entry whose LinkId equals this link's id;
                // if there is no such entry, First throws and the catch turns it into 422.
                var sourcePath = data.SourceLinks.First(item => item.LinkId == link.Id).SourceGatheringPath;
                var linkAttributesValues = attributesValues?.Where(item => item.Link.Id == link.Id).ToList();

                // The template manager also receives the context object, which the gathering
                // manager does not.
                var addGatheringResult = templatedType == TechTemplatedType.NotTemplated
                        ? await _Repository.GatheringManager.AddGathering(obj, obj2Link, data.TargetGatheringPath, link, sourcePath, linkType, (GatheringActionType)data.GatheringAction, linkAttributesValues, cancellationToken)
                        : await _Repository.TemplateManager.AddGathering(contextObj, obj, obj2Link, data.TargetGatheringPath, link, sourcePath, linkType, (GatheringActionType)data.GatheringAction, linkAttributesValues, cancellationToken);

                // A result with no entries gives one item for the resulting link with EntryId
                // null. Otherwise each entry gives one item, and EntryId is set only for entries
                // of type Entry. For example, an Entry with id 7 plus an entry of another type
                // give EntryIds 7 and null.
                if (addGatheringResult.Entries.Count == 0)
                {
                    results.Add(new AddGatheringResponseDto { LinkId = addGatheringResult.Link.Id, ObjectId = addGatheringResult.Link.Object2.Id });
                }
                else
                {
                    results.AddRange(addGatheringResult.Entries.Select(item => new AddGatheringResponseDto { LinkId = item.Link.Id, ObjectId = item.Link.Object2.Id, EntryId = item.Type == TechObjectsLinkEntryType.Entry ? item.Id : null }));
                }
            }

            // Results are returned only after every source link has been handled; if an exception
            // is thrown partway, the collected results are dropped, but nothing here undoes what
            // the managers already did.
            return Ok(results.AsReadOnly());
        }
        catch (Exception ex)
        {
            // Exceptions from loading attribute values or links, or from either manager, become
            // 422 with the exception message as the detail.
            return Problem(ex.Message, statusCode: StatusCodes.Status422UnprocessableEntity);
        }
    }
}
