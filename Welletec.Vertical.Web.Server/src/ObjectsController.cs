/*
 * Exposes an authorized HTTP API under /api/objects for finding, checking, creating and deleting
 * technical objects and their links, with all data access going through one injected
 * ITechDataRepository. Each action resolves types and objects through the repository's model and
 * object stores, filters or groups the links it loads, and maps the outcome into response DTOs.
 * Several actions read the repository's Context (current object, current type, dynamic-mode rule)
 * instead of their own parameters, so their behavior depends on that context being set for the
 * request. Type and link names live in attributed fields filled in the constructor and shared by
 * the delete and tree-building paths. Two actions spread work over parallel tasks, with a
 * semaphore sized by Globals.BatchSize limiting how many run at once.
 */
using System.Runtime.CompilerServices;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Server.DataTransferObjects;
using Welletec.Vertical.Web.Server.DataTransferObjects.Objects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Welletec.Common.Web.Swagger;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Primitives;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Every action here is an HttpPost, including the read-only lookups, and all of them require
    /// an authorized caller.
    /// </summary>
    [Route($"/api/objects")]
    [ApiController]
    [Authorize]
    [SwaggerTag($"Objects")]
    public class ObjectsController : ControllerBase
    {
        /// <summary>
        /// The single source of model metadata, object and link stores, checkouts and the request
        /// Context for every action.
        /// </summary>
        readonly ITechDataRepository _Repository;

        /// <summary>
        /// These readonly fields start empty and get their values only through
        /// FillConstantFieldsValues in the constructor. If one stays empty, the code that reads it
        /// must cope: ConvertToTechObjectTree stops early when _LINK_OPER_LINK_TYPE is empty, and
        /// IsObjectTypeTechnology returns false when no type has the _COMMON_TECHNOLOGY_TYPE name.
        /// </summary>
        [TechConstantAttribute] readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
        [TechConstantAttribute] readonly string _LINK_OPER_LINK_TYPE = string.Empty;
        [TechConstantAttribute] readonly string _LINK_OPER_TYPES = string.Empty;
        [TechConstantAttribute] readonly string _TEMPLATE_OPER_LINK_TYPE = string.Empty;
        [TechConstantAttribute] readonly string _COMMON_OPERATION_TYPE = string.Empty;

        public ObjectsController(ITechDataRepository repository)
        {
            _Repository = repository;
            // This must run after _Repository is assigned because it reaches the constants through
            // _Repository.Model. It runs once per controller instance, before any action reads the
            // attributed fields.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
        }

        [HttpPost("find-objects-by-types")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        public async Task<ActionResult<IReadOnlyList<TechObjectExtendedDto>>> FindObjectsByTypes([FromBody] IdentifiableEntitiesListRequestDto data, CancellationToken cancellationToken)
        {
            List<TechObjectExtendedDto> resultList = new List<TechObjectExtendedDto>();
            // Requested ids that match no known type are dropped without any error. When none
            // match, the caller gets an empty list instead of a 404.
            List<ITechObjectType> types = _Repository.Model.ObjectsTypes.Where(item => data.Ids.Contains(item.Id)).ToList();
            if (types.Count == 0)
            {
                return Ok(resultList);
            }
            // A null result and an empty result are handled the same way, and both produce an
            // empty list.
            var objects = (await _Repository.Objects.GetAllByTypes(types, null, cancellationToken))?.ToList(); 
            if (objects == null || !objects.Any())
            {
                return Ok(resultList);
            }

            // Creation info for all objects is loaded in one call and keyed by IdVersion.
            // IdVersion values must be unique, or ToDictionary throws.
            var ownerVersions = await _Repository.Objects.GetObjectsCreationActionInfo(objects.Select(item => item.Id).ToList(), cancellationToken);
            var owners = ownerVersions.ToDictionary(item => item.IdVersion);
            // Each object looks up its creation info by its own Id against the IdVersion keys. An
            // object with no entry gets a null CreationAction, and an object with no state reports
            // StateId 0.
            return Ok(objects.Select(item => new TechObjectExtendedDto()
            {
                Id = item.Id,
                DisplayName = item.DisplayName,
                Name = item.Name,
                AccessLevel = (int)item.AccessLevel,
                Version = item.Version,
                IsReadOnly = item.IsReadOnly,
                CheckoutId = item.CheckoutId,
                StateId = item.State?.Id ?? 0,
                TypeId = item.Type.Id,
                ExternalId = item.ExternalId,
                CreationAction = owners?.GetValueOrDefault(item.Id)?.CreationAction?.ToDto(),
            }));
        }

        [HttpPost("find-linked-objects")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult<IReadOnlyList<FindLinkedObjectsResponseDto>>> FindLinkedObjects([FromBody] DataTransferObjects.FindLinkedObjectsRequestDto request, CancellationToken cancellationToken)
        {
            // The 404 is returned only when none of the requested ids resolve. If some are found,
            // the request goes on with just those objects.
            var rootObjects = await _Repository.Objects.GetByIds(request.ObjectsIds, cancellationToken);
            if (!rootObjects.Any())
            {
                return Problem(Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
            }

            // Links for all roots come from a single call, already limited to the requested link
            // type names and direction. The switch below then decides which end of each link is
            // the root.
            var links = await _Repository.ObjectsLinks.Find(rootObjects.ToList(), request.LinksTypesNames, request.LinkDirection, cancellationToken);
            var result = new List<FindLinkedObjectsResponseDto>();
            // In Direct mode Object1 is the root and Object2 is the linked object; Reverse swaps
            // them. Any other direction value leaves result empty, so the response is an empty
            // list.
            switch (request.LinkDirection)
            {
                case Vertical.Core.TechObjectsTypesLinkDirection.Direct:
                    // Links are filtered by the type of the far end only. A root whose links are
                    // all filtered out gets no entry in the result, rather than an entry with an
                    // empty list.
                    links = links.Where(item => FindLink(item.Object2.Type)).ToList();
                    result = links.GroupBy(item => item.Object1.Id).Select(item =>
                    {
                        var linkResult = new FindLinkedObjectsResponseDto() { ObjectId = item.Key };

                        linkResult.LinkedObjectInfo = new List<LinkedObjectDto>();
                        linkResult.LinkedObjectInfo.AddRange(item.Select(link => new LinkedObjectDto() { SourceObject = link.Object2.ToDto(), Link = link.ToDto() }));

                        return linkResult;
                    }).ToList();
                    break;

                case Vertical.Core.TechObjectsTypesLinkDirection.Reverse:
                    links = links.Where(item => FindLink(item.Object1.Type)).ToList();
                    result = links.GroupBy(item => item.Object2.Id).Select(item =>
                    {
                        var linkResult = new FindLinkedObjectsResponseDto() { ObjectId = item.Key };

                        linkResult.LinkedObjectInfo = new List<LinkedObjectDto>();
                        linkResult.LinkedObjectInfo.AddRange(item.Select(link => new LinkedObjectDto() { SourceObject = link.Object1.ToDto(), Link = link.ToDto() }));

                        return linkResult;
                    }).ToList();
                    break;

            }

            // Returns true when no type names are requested, or when the type or any of its
            // ancestors has a requested name. Example: type C has base B, B has base A, and the
            // requested names are [A]. C fails, B fails, and A matches, so the result is true.
            bool FindLink(ITechObjectType type)
            {
                if (request.LinkedObjectsTypesNames == null || !request.LinkedObjectsTypesNames.Any())
                    return true;

                if (request.LinkedObjectsTypesNames.Contains(type.Name))
                    return true;

                var currentType = type;
                do
                {
                    // At the top of the hierarchy GetById returns null. The continue then jumps to
                    // the while condition, which ends the loop, and the method returns false.
                    currentType = currentType.Model.ObjectsTypes.GetById(currentType.BaseId);

                    if (currentType == null)
                    {
                        continue;
                    }

                    if (request.LinkedObjectsTypesNames.Contains(currentType.Name))
                    {
                        return true;
                    }
                } while (currentType != null);

                return false;
            }

            // FindLink is a local function declared after its use in the switch, which C# allows.
            // It captures request from the enclosing action.
            return Ok(result.ToList());
        }

        [HttpPost("find-linked-same-objects")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IReadOnlyList<TechObjectDto>>> FindLinkedSameObjects([FromBody] FindLinkedSameObjectsRequestDto data, CancellationToken cancellationToken)
        {
            // The result holds the linked objects that are connected to every requested object, so
            // it is their shared neighbors.
            var result = new List<TechObjectDto>();

            if (!data.ObjectsIds.Any())
            {
                return Ok(result);
            }

            var roots = await _Repository.Objects.GetByIds(data.ObjectsIds, cancellationToken);
            // Null entries returned by GetByIds are removed. If nothing remains, the caller gets
            // an empty list, not a 404.
            var objects = roots?.Where(item => item != null).ToList();

            if (objects?.Any() != true)
            {
                return Ok(result);
            }

            var direction = data.ReverseDirection
                ? TechObjectsTypesLinkDirection.Reverse
                : TechObjectsTypesLinkDirection.Direct;
            
            // Each link becomes a tuple whose Item1 is always the requested side and Item2 always
            // the linked side, whatever the direction. This lets the rest of the method ignore
            // direction.
            var links = (await _Repository.ObjectsLinks.Find(objects, data.LinkType, direction, cancellationToken))
                .Select(link => data.ReverseDirection
                    ? new Tuple<ITechObject, ITechObject>(link.Object2, link.Object1)
                    : new Tuple<ITechObject, ITechObject>(link.Object1, link.Object2))
                .ToList();

            // With no LinkedObjectType, all links are kept. Otherwise IsInstanceOf decides, so
            // derived types also pass.
            var filteredLinks = string.IsNullOrEmpty(data.LinkedObjectType) 
                ? links 
                : links.Where(link => link.Item2.IsInstanceOf(data.LinkedObjectType));

            var groups = filteredLinks.GroupBy(link => link.Item2.Id).ToList();

            foreach (var group in groups)
            {
                var groupSourceIds = group.Select(link => link.Item1.Id).ToArray();
                // The check runs against the requested ids, not the found objects, so an id that
                // matches no link source keeps every group out. Example: ids [1,2]. Object 10,
                // linked from both 1 and 2, is kept; object 11, linked only from 1, is skipped.
                if (!data.ObjectsIds.TrueForAll(item => groupSourceIds.Contains(item)))
                {
                    continue;
                }

                // Every group has at least one link, so First is safe. All tuples in a group share
                // the same Item2.
                result.Add(group.First().Item2.ToDto());
            }

            return Ok(result);
        }

        [HttpPost("find-all-polynom-locations")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult<List<string>>> FindAllPolynomLocations([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromBody] IdentifiableEntitiesListRequestDto data, CancellationToken cancellationToken)
        {
            List<string> result = new();
            // With no ids, the result is just the ExternalId of the current context object, which
            // may be an empty list. A missing context object gives a 404.
            if (!data.Ids.Any())
            {
                var techObject = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (techObject == null)
                {
                    return Problem(Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
                }

                if (!string.IsNullOrEmpty(techObject.ExternalId))
                {
                    result.Add(techObject.ExternalId);
                }

                return result;
            }

            var links = (await _Repository.ObjectsLinks.GetByIds(data.Ids, cancellationToken)).ToList(); 
            var foundIds = new HashSet<int>(links.Select(l => l.Id));
            // The 404 is returned only when none of the ids match a link. With partial matches,
            // only the found links are processed.
            if (data.Ids.All(id => !foundIds.Contains(id)))
            {
                return Problem(Resources.NotFoundLinkById, statusCode: StatusCodes.Status404NotFound);
            }
            
            // The loaded links must pass the repository's hierarchy check before any attributes
            // are read. Otherwise the response is 422.
            if (!_Repository.BatchOperations.IsHierarchyValid(links, false))
            {
                return Problem(Resources.IncorrectSequenceOfLinks, statusCode: StatusCodes.Status422UnprocessableEntity);
            }

            // All tasks are started at once, but each one waits on the semaphore inside its body,
            // so at most Globals.BatchSize links load attributes at the same time.
            var semaphore = new SemaphoreSlim(Globals.BatchSize);
            var tasks = new List<Task>();
            foreach (var link in links)
            {
                tasks.Add(Task.Run(async () =>
                {
                    // WaitAsync sits before the try, so a cancelled wait never reaches the Release
                    // in finally. This keeps the semaphore count balanced.
                    await semaphore.WaitAsync(cancellationToken);
                    try
                    {
                        // The attributes of the link, its parent and its child are loaded one
                        // after another within a task. Only separate links run in parallel.
                        var linkAttributesAll = await link.Attributes.GetAll(cancellationToken);
                        var linkAttributes = linkAttributesAll.ToList();
                        var parentAttributesAll = await link.Object1.Attributes.GetAll(cancellationToken);
                        var parentAttributes = parentAttributesAll.ToList();
                        var childAttributes = (await link.Object2.Attributes.GetAll(cancellationToken)).ToList();
                        var locations = GetLocations(link, linkAttributes, parentAttributes, childAttributes);
                        // List<T> is not thread-safe, so appends from parallel tasks are
                        // serialized. The order of entries across links follows task completion
                        // order.
                        lock (result)
                        {
                            result.AddRange(locations);
                        }
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }, cancellationToken));
            }

            await Task.WhenAll(tasks);
            // Distinct drops repeats, keeping the first occurrence. For example, a parent
            // ExternalId shared by three links appears once.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Collects ExternalIds in a fixed order: link attributes, then parent object, parent
        /// attributes, child object and child attributes. Null or empty ids are skipped at each
        /// step.
        /// </summary>
        private static List<string> GetLocations(ITechObjectsLink link, List<ITechObjectsLinkAttribute> linkAttributes, List<ITechObjectAttribute> parentAttributes, List<ITechObjectAttribute> childAttributes)
        {
            var result = new List<string>();
            result.AddRange(linkAttributes.Where(item => !string.IsNullOrEmpty(item.ExternalId)).Select(item => item.ExternalId)); //локация атрибута связи
            if (!string.IsNullOrEmpty(link.Object1.ExternalId))
            {
                result.Add(link.Object1.ExternalId); //локация родительского объекта
            }
            result.AddRange(parentAttributes.Where(item => !string.IsNullOrEmpty(item.ExternalId)).Select(item => item.ExternalId)); //локация атрианутов родительского объекта
            if (!string.IsNullOrEmpty(link.Object2.ExternalId))
            {
                result.Add(link.Object2.ExternalId); //локация дочернего объекта
            }
            result.AddRange(childAttributes.Where(item => !string.IsNullOrEmpty(item.ExternalId)).Select(item => item.ExternalId)); //локация атрианутов дочернего объекта
            return result;
        }
        
        [HttpPost("get-by-id")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<TechObjectsTreeItemDto>> GetObjectById([FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
        {
            var obj = await _Repository.Objects.GetById(data.Id, cancellationToken);
            if (obj == null)
            {
                // Both not-found exits in this action return a 404 with an empty detail text.
                return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
            }

            // When a dynamic-mode rule is active, the object found by id may be replaced by the
            // first version listed in its dynamic status. If that lookup finds nothing, the
            // request ends in 404 rather than falling back to the original object.
            if (_Repository.Context.DynamicModeSettings.RuleId > 0)
            {
                var dynamicStatus = await _Repository.ObjectsDynamicLinks.GetObjectDynamicStatus(obj.Type.Name, obj.Name, cancellationToken);
                if (dynamicStatus != null && dynamicStatus.SatisfiesDynamicRule && dynamicStatus != null)
                {
                    obj = await _Repository.Objects.GetById(dynamicStatus.VersionIds.FirstOrDefault(), cancellationToken);
                    if (obj == null)
                    {
                        return Problem(string.Empty, statusCode: StatusCodes.Status404NotFound);
                    }
                }
            }
            // A null link makes ConvertToTechObjectTree treat the object as a root.
            return await ConvertToTechObjectTree(obj, null, cancellationToken);
        }

        [HttpPost("exists")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ValidationProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult> ExistsObject([FromBody] ExistsObjectRequestDto data, CancellationToken cancellationToken)
        {
            // The checks run in order and the first failure wins: unknown type, then no create
            // access, then duplicate name. Each failure is reported as a validation error keyed by
            // the field it concerns. The response is 204 only when all three pass.
            ModelStateDictionary validationErrors = new();
            var type = _Repository.Model.ObjectsTypes.GetById(data.TypeId);
            if (type == null)
            {
                validationErrors.AddModelError("TypeId", Resources.NotFoundTypeById);
                return ValidationProblem(validationErrors);
            }
            if (!_Repository.Objects.CanCreate(type))
            {
                validationErrors.AddModelError("TypeId", Resources.NoAccessToCreateObjectOfThisTypeInDefaultState);
                return ValidationProblem(validationErrors);
            }
            if (await _Repository.Objects.Exists(type, data.Name, cancellationToken))
            {
                validationErrors.AddModelError("Name", Resources.SimilarObjectAlreadyExistsInDatabase);
                return ValidationProblem(validationErrors);
            }
            return NoContent();
        }

        [HttpPost("create")]
        [ProducesResponseType(typeof(TechObjectDto), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult<TechObjectDto>> CreateObject([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromBody, System.ComponentModel.DataAnnotations.Required] CreateObjectRequestDto data, CancellationToken cancellationToken)
        {
            var type = _Repository.Model.ObjectsTypes.GetById(data.TypeId);
            if (type == null)
            {
                return NotFound(Resources.NotFoundTypeById);
            }
            
            // A null name also takes this path, because IsNullOrEmpty covers both null and empty.
            if (string.IsNullOrEmpty(data.Name))
            {
                return BadRequest(Resources.ObjectNameMustNotBeEmpty);
            }

            // The access check runs before the checkout is created and connected, so a denied
            // request opens no checkout.
            if (!_Repository.Objects.CanCreate(type))
            {
                return Problem(Resources.NoAccessToCreateObjectOfThisTypeInDefaultState);
            }

            // Every successful create uses its own new checkout. Connect runs before
            // Objects.Create so the new object is made inside that checkout. ApplyChanges then
            // commits it.
            var newCheckout = await _Repository.Checkouts.Create(cancellationToken);

            try
            {
                await newCheckout.Connect(cancellationToken);

                var standaloneObject = await _Repository.Objects.Create(type, data.Name, cancellationToken);
                await newCheckout.ApplyChanges(cancellationToken);

                var result = standaloneObject.ToDto(); //возвращаю только после применения чекаута
                // CheckoutId is reported as 0 regardless of what ToDto filled in.
                result.CheckoutId = 0;
                return Ok(result);
            }
            catch
            {
                // A creation that fails leaves no checkout open.
                await newCheckout.RejectChanges(cancellationToken);
                // A bare throw rethrows the original exception with its stack, after the checkout
                // has been rejected.
                throw;
            }
        }

        [HttpPost("delete-multiple")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult<IReadOnlyList<DeleteObjectResponseDto>>> DeleteMultiple(
            [FromHeader(Name = "tech-data-context")] TechDataContextDto context, 
            [FromBody] IReadOnlyList<DeleteObjectRequestDto> data, 
            CancellationToken cancellationToken)
        {
            // templatedType stays None unless the context type derives from the technology type.
            // Only then are the context object and its templated type loaded.
            ITechObject? technology = null;
            TechTemplatedType? templatedType = TechTemplatedType.None;
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology == null)
                {
                    // These failures throw instead of adding per-item errors, so the whole request
                    // fails before any item is processed.
                    throw new InvalidOperationException(Resources.NotFoundTechnologyById);
                }
                if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                {
                    throw new InvalidOperationException(Resources.ThisObjectIsNotTechnology);
                }
                templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }
            List<DeleteObjectResponseDto> results = new();
            List<ITechObject> parents = new();
            // Items are handled in request order. Each one adds exactly one result entry, unless
            // an exception other than the two caught types escapes and ends the request.
            foreach (var objData in data)
            {
                var obj = await _Repository.Objects.GetById(objData.ObjectId, cancellationToken);
                if (obj == null)
                {
                    results.Add(new DeleteObjectResponseDto
                    {
                        Object = new TechObjectDto { Id = objData.ObjectId },
                        WasDelete = false, 
                        ErrorsMessages = new List<string>(capacity: 1) { Resources.NotFoundObjectById }
                    });
                    continue;
                }
                if (objData.LinkId == null)
                {
                    // No LinkId and no ParentId means the item is a standalone object. A ParentId
                    // without a LinkId is reported as an item error and nothing is deleted.
                    if (objData.ParentId == null)
                    {
                        // DeleteStandaloneObject throws UnprocessableEntityException, which is
                        // turned into a per-item error so the rest of the batch carries on.
                        try
                        {
                            results.Add(await DeleteStandaloneObject(obj, cancellationToken));
                        }
                        catch (UnprocessableEntityException exp)
                        {
                            results.Add(new DeleteObjectResponseDto
                            {
                                Object = obj.ToDto(),
                                WasDelete = false,
                                ErrorsMessages = new List<string>(capacity: 1) { exp.Message }
                            });
                        }
                    }
                    else
                    {
                        results.Add(new DeleteObjectResponseDto 
                        { 
                            Object = obj.ToDto(), 
                            WasDelete = false, 
                            ErrorsMessages = new List<string>(capacity: 1) { Resources.LinkIdIsEmpty }
                        });
                    }
                    continue;
                }
                var link = await _Repository.ObjectsLinks.GetById(objData.LinkId.Value, cancellationToken);
                if (link == null)
                {
                    results.Add(new DeleteObjectResponseDto {Object = new TechObjectDto { Id = objData.ObjectId }, WasDelete = false, ErrorsMessages = new List<string>(capacity: 1) { Resources.NotFoundLinkById}});
                    continue;
                }
                try
                {
                    // A Prototype technology sends the deletion through the template manager.
                    // Every other case deletes the link directly through the object store.
                    TechObjectDeleteResultDto deleteResult = templatedType == TechTemplatedType.Prototype
                        ? await _Repository.TemplateManager.DeleteObjectFromPrototypeTechnology(technology, link, cancellationToken)
                        : await _Repository.Objects.Delete(link, true, cancellationToken);
                    // The parent is recorded whenever the delete call returns, even if
                    // deleteResult.WasDelete is false. That parent's children are then renumbered
                    // below.
                    parents.Add(link.Object1);
                    results.Add(new DeleteObjectResponseDto {Object = deleteResult.Object, WasDelete = deleteResult.WasDelete, ErrorsMessages = deleteResult.ErrorsMessages});
                }
                catch (InvalidOperationException exp)
                {
                    // The error entry shows the link's Object2. When ToStringAsync returns
                    // non-empty text, that text replaces its display name.
                    var objDto = link.Object2.ToDto();
                    var parentName = await link.Object2.ToStringAsync();
                    if (!string.IsNullOrEmpty(parentName))
                    {
                        objDto.DisplayName = parentName;
                    }
                    results.Add(new DeleteObjectResponseDto
                    {
                        Object = objDto,
                        WasDelete = false,
                        ErrorsMessages = new List<string>(capacity: 1) { exp.Message }
                    });
                }
            }
            // Parents are de-duplicated by Id, so each one is renumbered once. Example: three
            // deleted children of parent 7 lead to one renumbering of 7, using the Filter of the
            // first request item whose ParentId is 7, or null if no item has that ParentId.
            foreach (var parent in parents.GroupBy(item => item.Id).Select(group => group.First()).ToList())
            {
                var filter = data.FirstOrDefault(item => item.ParentId == parent.Id)?.Filter;
                if (templatedType == TechTemplatedType.None)
                {
                    await parent.RenumerateChildren(filter, cancellationToken);
                }
                // A templated type other than None or Prototype renumbers nothing.
                if (templatedType == TechTemplatedType.Prototype)
                {
                    await _Repository.TemplateManager.RenumerateChildrenInPrototypeTechnology(technology, parent, filter, cancellationToken);
                }
            }
            return Ok(results);
        }

        [HttpPost("find-attributes")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IReadOnlyList<FindObjectsAttributesResponseDto>>> FindAttributesInTree([FromBody] FindObjectsAttributesRequestDto request, CancellationToken cancellationToken)
        {
            var result = new List<FindObjectsAttributesResponseDto>();
            if (!request.AttributeNames.Any())
            {
                return Ok(result);
            }

            // Duplicate root ids are removed before the count check, so a request of [5,5,6]
            // compares 2 against 2 and does not trigger a false 404.
            var ids = request.RootObjectIds.Distinct().ToList();
            var roots = await _Repository.Objects.GetByIds(ids, cancellationToken);
            if (ids.Count != roots.Count) //какой-то из искомых объектов не был найден
            {
                return Problem(Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
            }
           
            // Here the loop itself waits for a free slot before starting each task. This differs
            // from FindAllPolynomLocations, where tasks start at once and wait inside their
            // bodies. Each task releases its slot in finally.
            var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
            var tasks = new List<Task<IReadOnlyList<ITechObjectsLink>>>();
            foreach (var rootObj in roots)
            {
                await semaphore.WaitAsync(cancellationToken);
                tasks.Add(Task.Run(async () =>
                {
                    try
                    {
                        return await _Repository.ObjectsLinks.GetAllRecursive(rootObj, cancellationToken);
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }));
            }

            await Task.WhenAll(tasks);
            // Result does not block here, because every task has completed after WhenAll.
            var links = tasks.SelectMany(item => item.Result);

            // Targets are the linked objects (Object2) from all roots' recursive links,
            // de-duplicated by Id. When type ids are given, only linked objects of those types are
            // kept.
            var targets = request.ObjectTypesIds.Any()
                ? links.Where(item => request.ObjectTypesIds.Contains(item.Object2.Type.Id)).Select(item => item.Object2).DistinctBy(item => item.Id).ToList()
                : links.Select(item => item.Object2).DistinctBy(item => item.Id).ToList();
            
            foreach (var root in roots)
            {
                // Roots become targets only when type ids are given and the root's type is among
                // them. With no type filter, roots are never targets.
                if (request.ObjectTypesIds.Any() && request.ObjectTypesIds.Contains(root.Type.Id))
                {
                    targets.Add(root);
                }
            }

            if (!targets.Any())
            {
                return Ok(result);
            }

            // Attribute types are matched by name. A name that matches no type adds nothing and
            // causes no error.
            var attributes = _Repository.Model.AttributesTypes.Where(item => request.AttributeNames.Contains(item.Name));

            // все необходимые объекты загружаются целиком, чтобы исключить множественные запросы к БД 
            var objectsWithAttributes = await _Repository.BatchOperations.GetObjectsAttributesValues(targets, attributes.ToList(), cancellationToken);
            // Each object gets one response entry holding all its returned values. An object with
            // no returned values does not appear.
            var grouped = objectsWithAttributes.GroupBy(item => item.Object.Id).ToList();
            foreach (var group in grouped)
            {
                ITechObject? techObject = group.FirstOrDefault()?.Object;
                if (techObject != null)
                {
                    result.Add(new FindObjectsAttributesResponseDto
                    {
                        ObjectId = techObject.Id,
                        ObjectTypeId = techObject.Type.Id,
                        Name = techObject.Name,
                        Attributes = group.Select(item => item.ToDto()).ToList()
                    });
                }
            }

            return Ok(result);
        }       
        
        /// <summary>
        /// Deletion is refused when the object has any link in the Reverse direction. The refusal
        /// is an UnprocessableEntityException whose message includes the object name wrapped in
        /// &lt;b&gt; tags. Otherwise the object is deleted by Id.
        /// </summary>
        async Task<DeleteObjectResponseDto> DeleteStandaloneObject(ITechObject obj, CancellationToken cancellationToken)
        {
            var links = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Reverse, cancellationToken);
            if (links.Any())
            {
                throw new UnprocessableEntityException(string.Format(Resources.NeedLoodsmanForDelete, $"<b>{obj.Name}</b>"));
            }
            var deleteResult = await _Repository.Objects.Delete(obj.Id, true, cancellationToken);
            return new DeleteObjectResponseDto { Object = deleteResult.Object, WasDelete = deleteResult.WasDelete, ErrorsMessages = deleteResult.ErrorsMessages };
        }

        bool IsObjectTypeTechnology()
        {
            // Returns false when the context type id resolves to no type, or when no type carries
            // the _COMMON_TECHNOLOGY_TYPE name. It returns true only for a type derived from that
            // type.
            var currentType = _Repository.Model.ObjectsTypes.GetById(_Repository.Context.TypeId);
            if (currentType == null)
            {
                return false;
            }
            var techType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
            return techType != null && currentType.IsDerivedFrom(techType);
        }

        async Task<TechObjectsTreeItemDto> ConvertToTechObjectTree(ITechObject obj, ITechObjectsLink? link, CancellationToken cancellationToken)
        {
            TechObjectsTreeItemDto result = new() { SourceObject = obj.ToDto() };
            // For a nested item the display text comes from the link's Object2; for a root it
            // comes from the object itself. Empty text leaves the DisplayName from ToDto
            // unchanged.
            var text = link != null ? await link.Object2.ToStringAsync() : await obj.ToStringAsync();
            if (!string.IsNullOrEmpty(text))
            {
                result.SourceObject.DisplayName = text;
            }

            // The dynamic status is attached before the root check, so roots and nested items both
            // receive it.
            if (_Repository.Context.DynamicModeSettings.RuleId > 0)
            {
                await AddDynamicStatus(obj, result, cancellationToken);
            }

            if (link == null) // корневой объект
            {
                return result;
            }
            // вложенные ссылаются на свои верхние объекты, но в этом случае получается, что верхний объект ссылается на самого себя
            var links = await link.Object1.Links.Find(obj, cancellationToken);
            
            // Only the first link found is used. If none exists, the item is returned without Link
            // set.
            var newLink = links.FirstOrDefault();

            if (newLink == null)
            {
                return result;
            }
            // An empty _LINK_OPER_LINK_TYPE also returns without Link set, because result.Link is
            // only assigned after this check.
            if (string.IsNullOrEmpty(_LINK_OPER_LINK_TYPE))
            {
                return result;
            }

            // Static links of both configured link types, in the Direct direction, are loaded once
            // in one call. They are then split below into technologies and operations.
            var usesLinks = await _Repository.ObjectsStaticLinks.Find(new List<ITechObject> { newLink.Object2 }, [_LINK_OPER_LINK_TYPE, _TEMPLATE_OPER_LINK_TYPE], TechObjectsTypesLinkDirection.Direct, cancellationToken);
            
            result.Link = newLink.ToDto();

            if (!usesLinks.Any())
            {
                return result;
            }

            // The setting is a semicolon-separated list, and each entry is trimmed. Example: "A;
            // B" becomes ["A","B"].
            var typesNames = _LINK_OPER_TYPES.Split(";")?.Select(item => item.Trim());
            if (typesNames != null && typesNames.Any() && newLink.Object2.IsInstanceOfAny(typesNames))
            {
                // Technology ids are kept only for links of the _LINK_OPER_LINK_TYPE type that
                // start at obj and end at a technology instance.
                result.AssignedTechnologies = usesLinks.Where(usesLink => usesLink.ObjectsTypesLink.LinkType.Name == _LINK_OPER_LINK_TYPE
                                                                          && usesLink.Object1.Id == obj.Id 
                                                                          && usesLink.Object2.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                                                        .Select(usesLink => usesLink.Object2.Id)
                                                        .ToList();
            }
            if (newLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE))
            {
                // Operation ids are kept the same way, but for the _TEMPLATE_OPER_LINK_TYPE link
                // type and operation instances.
                result.AssignedOperations = usesLinks.Where(usesLink => usesLink.ObjectsTypesLink.LinkType.Name == _TEMPLATE_OPER_LINK_TYPE
                                                                        && usesLink.Object1.Id == obj.Id
                                                                        && usesLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE))
                                                     .Select(usesLink => usesLink.Object2.Id)
                                                     .ToList();
            }
            return result;
        }

        async Task AddDynamicStatus(ITechObject obj, TechObjectsTreeItemDto dto, CancellationToken cancellationToken)
        {
            var status = await _Repository.ObjectsDynamicLinks.GetObjectDynamicStatus(obj.Type.Name, obj.Name, cancellationToken);
            dto.DynamicStatus = status.ToDto();
            // The object's Version is replaced by all versions from the dynamic status joined with
            // commas. Example: versions 1 and 2 give "1,2".
            dto.SourceObject.Version = string.Join(',', status.Versions);
        }
    }
}
