/*
 * Serves HTTP endpoints that read and change the direct links from one tech-data object to its
 * children. They list the children as sorted tree items, create a new child, copy existing
 * children, move children between parents, attach existing objects, and renumber children. The
 * create, copy, move and attach endpoints, and the listing, resolve the request context's object.
 * If its type derives from the technology type, they ask TemplateManager for its templated type;
 * with a templated technology, link creation, reordering and renumbering go through
 * TemplateManager, and otherwise through the object and link APIs directly. After a change,
 * children are renumbered directly when the templated type is None, through TemplateManager when
 * it is Prototype, and not at all for Derived.
 */
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.DataTransferObjects;
using Welletec.Vertical.Web.Server.DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Методы редактирования базовых связей между объектами
    /// </summary>
    [Route("/api/objects/{id:int}/children")]
    [ApiController]
    [Authorize]
    [SwaggerTag("Object children")]
    public class ObjectChildrenController : ControllerBase
    {
        /// <summary>
        /// Source of all object, link, model and context data; it is set once in the constructor
        /// and shared by every endpoint and helper.
        /// </summary>
        private readonly ITechDataRepository _Repository;
        
        /// <summary>
        /// Name of the object type treated as a technology, used by IsObjectTypeTechnology and by
        /// the instance checks. Like the other TechConstant fields, its value at use time is
        /// whatever the constructor's FillConstantFieldsValues call leaves in it.
        /// </summary>
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

        /// <summary>
        /// Link type name whose static links give a linked object its assigned technologies in
        /// GetAll.
        /// </summary>
        [TechConstant]
        private readonly string _LINK_OPER_LINK_TYPE = string.Empty;

        /// <summary>
        /// Semicolon-separated list of object type names, split and trimmed in GetAll to decide
        /// which children get assigned technologies.
        /// </summary>
        [TechConstant]
        private readonly string _LINK_OPER_TYPES = string.Empty;

        /// <summary>
        /// Link type name for static links from one operation to another, used in GetAll and by
        /// CheckLinkedOperationForMarker.
        /// </summary>
        [TechConstant]
        private readonly string _TEMPLATE_OPER_LINK_TYPE = string.Empty;

        /// <summary>
        /// Name of the object type treated as an operation.
        /// </summary>
        [TechConstant]
        private readonly string _COMMON_OPERATION_TYPE = string.Empty;

        /// <summary>
        /// Конструктор экземпляра
        /// </summary>
        /// <param name="repository">Репозиторий для работы с техданными</param>
        public ObjectChildrenController(ITechDataRepository repository)
        {
            _Repository = repository;
            // This call runs after _Repository is assigned, because it reads the model through it,
            // and before any endpoint, so the TechConstant fields hold their model values by the
            // time an action runs.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
        }

        // POST /api/objects/{id}/children/get-all?Filter
        /// <summary>
        /// Получить связи объекта второй вершиной которых является объект с определённым именем
        /// </summary>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="data">Данные о дочерних объектах</param>
        /// <param name="cancellationToken"></param>
        [HttpPost("get-all")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<IReadOnlyList<TechObjectsTreeItemDto>>> GetAll([FromRoute] int id, [FromBody] GetChildObjectsRequestDto data, CancellationToken cancellationToken)
        {
            // Builds one tree item per filtered direct link of the object, enriches each in
            // parallel, and returns them grouped by filter and sorted by order. A missing object
            // gives 404 with an empty detail string.
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj == null)
            {
                return Problem(string.Empty, statusCode: 404);
            }

            // These keep None and null unless the context object is a technology, so the
            // Derived-only step near the end is skipped for plain objects.
            var technologyType = TechTemplatedType.None;
            ITechObject? technology = null;
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology == null)
                {
                    return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
                }

                // The templated type is read here but only used after the parallel enrichment, to
                // choose between plain sorting and filling templated states.
                technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            IReadOnlyList<ITechObjectsLink> links;
            // A positive RuleId in the context's dynamic mode settings switches the source to
            // dynamically computed links, passing empty lists for the two collection arguments;
            // otherwise the object's stored direct links are used.
            if (_Repository.Context.DynamicModeSettings.RuleId > 0)
            {
                links = await _Repository.ObjectsDynamicLinks.GetDynamicLinks(obj, [], [], TechObjectsTypesLinkDirection.Direct, cancellationToken);
            }
            else
            {
                links = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Direct, cancellationToken);
            }

            // Both link sources pass through the same configuration filter, so dynamic and stored
            // links are narrowed the same way before the request filter is applied.
            links = await _Repository.BatchOperations.FilterLinksByCurrentConfiguration(links, cancellationToken);
            var dtos = new List<TechObjectsTreeItemDto>();
            // Without a request filter, every link is kept and paired with an empty filter string,
            // so all items later land in one GroupBy group.
            var filterLinks = links.Select(item => new TechObjectsFilterLink { Link = item, Filter = string.Empty }).ToList();
            if (!string.IsNullOrEmpty(data?.Filter))
            {
                // A filter such as "a;b" is split into "a" and "b". FilterLinks returns
                // link/filter pairs, and the filter on each pair becomes the item's Filter and its
                // group key in the final sort.
                filterLinks = _Repository.BatchOperations.FilterLinks(links, data.Filter.Split(';'));
            }
            // Nothing left after filtering returns 200 with an empty list rather than an error.
            if (filterLinks == null || !filterLinks.Any())
            {
                return Ok(dtos);
            }

            // Список используемых связей из таблицы ObjectsStaticLinks, где первая вершина - это вершина связи
            IReadOnlyList<ITechObjectsLink> usesLinks = new List<ITechObjectsLink>();
            // The constant's type names are trimmed, so " a; b" matches types "a" and "b".
            var linkOperTypes = _LINK_OPER_TYPES.Split(";")?.Select(item => item.Trim());
            // Static links are looked up only when the parent object itself is one of these types,
            // and then only for children of those types; in every other case usesLinks stays empty
            // and no assignments are filled in.
            if (linkOperTypes?.Any() == true &&
                obj.IsInstanceOfAny(linkOperTypes))
            {
                var objects = filterLinks
                    .Where(item => item.Link.Object2.IsInstanceOfAny(linkOperTypes))
                    .Select(item => item.Link.Object2)
                    .ToList();

                if (objects.Any())
                {
                    // One batched lookup fetches the static links of both link types for all
                    // matching children, and each background task then filters this shared
                    // read-only list in memory instead of querying again.
                    usesLinks = await _Repository.ObjectsStaticLinks.Find(objects, new List<string>() { _LINK_OPER_LINK_TYPE, _TEMPLATE_OPER_LINK_TYPE }, TechObjectsTypesLinkDirection.Direct, cancellationToken);
                }
            }

            // Формируем список задач
            var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
            // The semaphore is created with Globals.BatchSize permits and each loop pass waits for
            // one before starting a task, so at most BatchSize enrichment tasks run at once. Each
            // permit is returned by the continuation attached to its task.
            List<Task> tasks = new();
            foreach (var link in filterLinks)
            {
                await semaphore.WaitAsync();
                // The DTO is built and added to dtos synchronously, in filterLinks order, before
                // its task starts. dtos[i] therefore always belongs to filterLinks[i], which the
                // templated-state step relies on. The tasks only set properties on their own DTO.
                var treeItemDto = new TechObjectsTreeItemDto
                {
                    SourceObject = link.Link.Object2.ToDto()
                };
                // Link and Order are copied now because the final sort reads Order and Link.Id.
                // Only the display name, assignments and dynamic status are left to the task.
                treeItemDto.Link = link.Link.ToDto();
                treeItemDto.Order = link.Link.Order;
                if (!string.IsNullOrEmpty(link.Filter))
                {
                    // An empty pair filter leaves the DTO's own default Filter in place; a
                    // non-empty one sets the grouping key.
                    treeItemDto.Filter = link.Filter;
                }
                dtos.Add(treeItemDto);

                // The body runs on the thread pool, so each child's name resolution and assignment
                // filtering overlap with the others, up to the semaphore limit.
                tasks.Add(Task.Run(async () =>
                {
                    var linkedObject = link.Link.Object2;
                    // Актуальное имя объекта
                    var name = await linkedObject.ToStringAsync();
                    if (!string.IsNullOrEmpty(name))
                    {
                        // The name is overwritten only when ToStringAsync yields a non-empty
                        // string; otherwise the name from ToDto stays.
                        treeItemDto.SourceObject.DisplayName = name;
                    }

                    // если текущая связь имеет тип связи operLink из модели, то мы обогащаем ответ DTO списком ассоциированных технологий
                    if (usesLinks?.Any() == true && linkOperTypes?.Any() == true)
                    {
                        if (linkedObject.IsInstanceOfAny(linkOperTypes))
                        {
                            // Technologies are the static links of the oper-link type that start
                            // at this child and end at a technology-type object. The list holds
                            // the end objects' ids.
                            treeItemDto.AssignedTechnologies = usesLinks
                                    .Where(usesLink => usesLink.ObjectsTypesLink.LinkType.Name == _LINK_OPER_LINK_TYPE)
                                    .Where(usesLink => usesLink.Object1.Id == linkedObject.Id && usesLink.Object2.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                                    .Select(usesLink => usesLink.Object2.Id)
                                    .ToList();
                        }

                        // The operation check is separate from the type-list check above, so a
                        // child that is an operation can receive AssignedOperations,
                        // AssignedTechnologies, both or neither.
                        if (link.Link.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE))
                        {
                            // Operations are the template-oper static links from this child to
                            // another operation-type object, again reduced to the target ids.
                            treeItemDto.AssignedOperations = usesLinks
                                .Where(usesLink => usesLink.ObjectsTypesLink.LinkType.Name == _TEMPLATE_OPER_LINK_TYPE)
                                .Where(usesLink => usesLink.Object1.Id == linkedObject.Id && usesLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE))
                                .Select(usesLink => usesLink.Object2.Id)
                                .ToList();
                        }
                    }

                    // если нужно вернуть динамический статус
                    if (link.Link is ITechObjectsDynamicLink dynamicLink)
                    {
                        // Only links returned by the dynamic lookup implement
                        // ITechObjectsDynamicLink, so stored links never get a DynamicStatus.
                        treeItemDto.DynamicStatus = dynamicLink.DynamicModeStatus.ToDto();
                    }
                })
                    // удаляем объект из списка семафоров, чтобы другие задачи могли выполняться
                    .ContinueWith(task => { semaphore.Release(); return task; }).Unwrap());
            }

            // ContinueWith returns the original task, and Unwrap makes each entry complete with
            // that inner task's outcome, so a failure inside any enrichment body surfaces here
            // after the permit has been released.
            await Task.WhenAll(tasks);

            if (IsObjectTypeTechnology())
            {
                // The technology-instance check runs only after all enrichment tasks finish, and a
                // failing check discards their results with 422.
                if (technology?.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE) != true)
                {
                    return Problem(Resources.ThisObjectIsNotTechnology, statusCode: 422);
                }

                if (technologyType != TechTemplatedType.Derived)
                {
                    // GroupBy keeps groups in the order their keys first appear. Within a group,
                    // items with Order > 0 come first by ascending Order and the rest go last,
                    // ordered by link id. Example: orders 3, 0 and 1 with link ids 7, 5 and 9 give
                    // the sequence Order 1 (id 9), Order 3 (id 7), Order 0 (id 5).
                    return Ok(dtos
                        .GroupBy(item => item.Filter)
                        .SelectMany(group => group
                            .OrderBy(item => item.Order > 0 ? item.Order : int.MaxValue)
                            .ThenBy(item => item.Link?.Id ?? item.SourceObject.Id))
                        .ToList());
                }

                // Only a Derived technology reaches this point; its templated state is requested
                // for all filtered links in one call, keyed by link id.
                var templatedStates = await _Repository.TemplateManager.GetObjectsTemplatedStates(technology, filterLinks.Select(item => item.Link).ToList(), cancellationToken);
                foreach (var item in filterLinks)
                {
                    var index = filterLinks.IndexOf(item);
                    // Because dtos and filterLinks share the same order, the index from
                    // filterLinks picks the matching DTO. A null result from the template manager
                    // sets every state to 0.
                    dtos[index].SourceObject.TemplatedState = templatedStates == null ? 0 : (int)templatedStates[item.Link.Id];
                }
            }            

            return Ok(dtos
                .GroupBy(item => item.Filter)
                .SelectMany(group => group
                    .OrderBy(item => item.Order > 0 ? item.Order : int.MaxValue)
                    .ThenBy(item => item.Link?.Id ?? item.SourceObject.Id))
                .ToList());
        }

        // POST /api/objects/{id}/children/create?filter=...
        /// <summary>
        /// Создать дочерний объект
        /// </summary>
        /// <param name="context">Контекст данных</param>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="data">Данные о дочернем объекте</param>
        /// <param name="cancellationToken"></param>    
        [HttpPost("create")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ValidationProblemDetails), 422)]
        public async Task<ActionResult<TechObjectsLinkDto>> CreateChildObject([FromHeader(Name = "tech-data-context")] TechDataContextDto? context, [FromRoute] int id, [FromBody] CreateChildObjectRequestDto data, CancellationToken cancellationToken)
        {
            // Creates a new object of the requested type and links it under the parent with the
            // requested link type. It validates input first, then places the new link before an
            // optional target link, renumbers the siblings, and returns the link only if it passes
            // the request filter.
            var parentObject = await _Repository.Objects.GetById(id, cancellationToken);
            if (parentObject is null)
            {
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            }

            var modelState = new ModelStateDictionary();

            // A type id that matches no model object type and a type link missing from the model
            // are both recorded against TypeId, so the client sees both messages on one field.
            var type = _Repository.Model.ObjectsTypes.FirstOrDefault(item => item.Id == data.TypeId);
            if (type is null)
            {
                modelState.AddModelError(nameof(data.TypeId), Resources.NotFoundTypeById);
            }

            // The type link must match all three: the requested link type, the parent's actual
            // type as the first end, and the requested type as the second end.
            var typesLink = _Repository.Model.ObjectsTypesLinks.FirstOrDefault(item => item.LinkType.Id == data.LinkTypeId && item.ObjectType1.Id == parentObject.Type.Id && item.ObjectType2.Id == data.TypeId);
            if (typesLink is null)
            {
                modelState.AddModelError(nameof(data.TypeId), Resources.NotFoundLinkTypeById);
            }

            // The checks run in a fixed order: field errors first, then the operation marker
            // guard, then the duplicate name check. The later checks are only reached with
            // non-null type and typesLink.
            if (modelState.Any())
            {
                return ValidationProblem(modelState);
            }
            else if (await CheckLinkedOperationForMarker(parentObject, typesLink, cancellationToken))
            {
                return ValidationProblem(Resources.AddObjectRestrictedByModelSettings);
            }
            else if (await _Repository.Objects.Exists(type, data.Name, cancellationToken))
            {
                return ValidationProblem(Resources.SimilarObjectAlreadyExistsInDatabase);
            }

            ITechObject? technology = null;
            var technologyType = TechTemplatedType.None;
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology == null)
                {
                    return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
                }

                if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                {
                    return Problem(Resources.ThisObjectIsNotTechnology, statusCode: 422);
                }

                technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            ITechObjectsLink? link;
            // Only a technology context with a templated type other than None sends creation
            // through the template manager; a plain object or a None-typed technology uses the
            // direct link API.
            if (technology != null && technologyType != TechTemplatedType.None)
            {
                var newObject = await _Repository.Objects.Create(type, data.Name, cancellationToken);
                if (newObject == null)
                {
                    // A null object or link from creation ends the request with 204 and no body,
                    // rather than an error.
                    return NoContent();
                }

                link = (await _Repository.TemplateManager.AddChildObject(technology, parentObject, newObject, typesLink.LinkType, cancellationToken)).Link;
                if (link == null)
                {
                    return NoContent();
                }
            }
            else
            {
                var newObject = await _Repository.Objects.Create(type, data.Name, cancellationToken);
                if (newObject == null)
                {
                    return NoContent();
                }

                link = await parentObject.Links.Create(newObject, typesLink.LinkType, cancellationToken);
                if (link == null)
                {
                    return NoContent();
                }
            }

            // Reordering happens only when the target link exists and both type links are ordered,
            // and the new link shares its parent (Object1) with the target. Otherwise the new link
            // keeps the order it was created with.
            var target = data.TargetLinkId.HasValue ? await _Repository.ObjectsLinks.GetById(data.TargetLinkId.Value, cancellationToken) : null;
            if (target != null && target.ObjectsTypesLink.IsOrdered && link.ObjectsTypesLink.IsOrdered && link.Object1.Id == target.Object1.Id)
            {
                if (technologyType != TechTemplatedType.None && technology != null)
                {
                    await _Repository.TemplateManager.ChangeLinkOrder(link, target, technology, cancellationToken);
                }
                else
                {
                    await link.ChangeOrder(target?.Order, cancellationToken);
                }
            }

            // Renumbering follows the templated type: None renumbers directly, Prototype goes
            // through the template manager, and Derived skips both.
            if (technologyType == TechTemplatedType.None)
            {
                await parentObject.RenumerateChildren(data.Filter, cancellationToken);
            }
            if (technologyType == TechTemplatedType.Prototype && technology != null)
            {
                await _Repository.TemplateManager.RenumerateChildrenInPrototypeTechnology(technology, parentObject, data.Filter, cancellationToken);
            }

            // With no filter the new link is always returned. With a filter it is returned only if
            // FilterLinks keeps it, and otherwise the response is 204, although the object and
            // link were still created.
            if (string.IsNullOrEmpty(data.Filter))
            {
                return Ok(link.ToDto());
            }

            if (_Repository.BatchOperations.FilterLinks(new[] { link }, data.Filter.Split(';')).Any())
            {
                return Ok(link.ToDto());
            }

            return NoContent();
        }

        // POST /api/objects/{id}/children/create-copy?filter=...
        /// <summary>
        /// Создать копию объекта
        /// </summary>
        /// <param name="context">Контекст данных</param>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="data">Данные о дочернем объекте</param>
        /// <param name="cancellationToken"></param>    
        [HttpPost("create-copy")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<IReadOnlyList<CopyObjectResponseDto>>> CreateCopy([FromHeader(Name = "tech-data-context")] TechDataContextDto? context, [FromRoute] int id, [FromBody] CopyObjectsRequestDto data, CancellationToken cancellationToken)
        {
            // Copies each requested child under the target parent and returns one result entry per
            // request item. Entries carry either the new link and object id or error messages.
            // Reordering and renumbering run once after all copies.
            var parentObj = await _Repository.Objects.GetById(id, cancellationToken);
            if (parentObj is null)
            {
                return Problem(Resources.NotFoundParentObjectById, statusCode: 404);
            }

            var results = new List<CopyObjectResponseDto>();

            ITechObject? technology = null;
            var technologyType = TechTemplatedType.None;
            var createdLinks = new List<ITechObjectsLink>();
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology == null)
                {
                    return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
                }

                if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                {
                    return Problem(Resources.ThisObjectIsNotTechnology, statusCode: 422);
                }

                technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            // A bad item adds an error entry and the loop continues with the next item. The marker
            // guard is the exception: it ends the whole request with 422, and the response then
            // carries none of the per-item results.
            foreach (var copyData in data.Objects)
            {
                var resultDto = new CopyObjectResponseDto();

                var link = await _Repository.ObjectsLinks.GetById(copyData.LinkId, cancellationToken);
                // The link must exist and its second end must be exactly the object named in the
                // item, so a link id paired with another object is reported as not existing.
                if (link == null || link.Object2.Id != copyData.ObjectId)
                {
                    resultDto.Link = null;
                    resultDto.ErrorsMessages.Add(string.Format(Resources.FailedToCreateObjectCopy, Resources.SeveralObjectsDontExistsInCurrentProject));
                    results.Add(resultDto);

                    continue;
                }

                var copyObject = link.Object2;

                // The model is asked for a direct type link of the same link type between the new
                // parent's type and the copied object's type; the first match is used.
                var linkType = _Repository.Model.ObjectsTypesLinks.Find(parentObj.Type.Id, copyObject.Type.Id, link.ObjectsTypesLink.LinkType.Id, TechObjectsTypesLinkDirection.Direct)?.FirstOrDefault();
                if (linkType == null)
                {
                    resultDto.Link = null;
                    resultDto.ErrorsMessages.Add(string.Format(Resources.FailedToCreateObjectCopy, Resources.CannotAddLinkByThisTypeToObjects));
                    results.Add(resultDto);

                    continue;
                }
                else if (await CheckLinkedOperationForMarker(parentObj, linkType, cancellationToken))
                {
                    return Problem(Resources.CopyObjectRestrictedByModelSettings, statusCode: 422);
                }

                TechObjectCopyResult? result = null;
                if (technology != null && technologyType != TechTemplatedType.None)
                {
                    var templatedResult = await _Repository.TemplateManager.CreateCopy(technology, parentObj, link, cancellationToken);
                    // The template result is mapped onto a TechObjectCopyResult, with a null
                    // result giving null object and link and an empty description list.
                    result = new TechObjectCopyResult { Object = templatedResult?.Object, Link = templatedResult?.Link, Descriptions = templatedResult?.Descriptions ?? [] };
                }
                else
                {
                    result = await _Repository.Objects.CreateCopy(parentObj, link, true, cancellationToken);
                }

                if (result?.Link != null)
                {
                    resultDto.Link = result.Link.ToDto();
                    // Only links that were actually created are collected for the reordering pass
                    // below.
                    createdLinks.Add(result.Link);
                }
                if (result?.Object != null)
                {
                    resultDto.ObjectId = result.Object.Id;
                }
                // Descriptions returned by the copy are passed on as error messages even when a
                // link was created, so one entry can hold both a link and messages.
                if (result?.Descriptions.Count > 0)
                {
                    resultDto.ErrorsMessages.AddRange(result.Descriptions);
                }

                results.Add(resultDto);
            }

            // This is true whenever at least one item was processed, including when every item
            // failed, so renumbering still runs in that case.
            if (results.Any())
            {
                var target = data.TargetLinkId.HasValue ? await _Repository.ObjectsLinks.GetById(data.TargetLinkId.Value, cancellationToken) : null;
                foreach (var link in createdLinks)
                {
                    // Each created link is moved next to the target under the same rules as in
                    // CreateChildObject, one link at a time in creation order.
                    if (target != null && target.ObjectsTypesLink.IsOrdered && link.ObjectsTypesLink.IsOrdered && link.Object1.Id == target.Object1.Id)
                    {
                        if (technologyType != TechTemplatedType.None && technology != null)
                        {
                            await _Repository.TemplateManager.ChangeLinkOrder(link, target, technology, cancellationToken);
                        }
                        else
                        {
                            await link.ChangeOrder(target?.Order, cancellationToken);
                        }
                    }
                }

                if (technologyType == TechTemplatedType.None)
                {
                    await parentObj.RenumerateChildren(data.Filter, cancellationToken);
                }
                if (technologyType == TechTemplatedType.Prototype && technology != null)
                {
                    await _Repository.TemplateManager.RenumerateChildrenInPrototypeTechnology(technology, parentObj, data.Filter, cancellationToken);
                }
            }

            return Ok(results);
        }

        /// <summary>
        /// Проверить существование карточки Lock для связи между объектом и его технологией
        /// </summary>
        /// <param name="linkType">Тип связи</param>
        private static bool CheckExistingTtpOperLinkLockMarker(ITechObjectsTypesLink linkType)
        {
            // True if any marker on the type link has a type named by this fixed literal; the
            // result depends only on the type link, not on objects.
            return linkType.Markers.Any(t => t.Type.Name == "ttpOperLinkLock");
        }

        /// <summary>
        /// Тип объекта техданных является технологией?
        /// </summary>
        /// <returns></returns>
        private bool IsObjectTypeTechnology()
        {
            // Decides by the context's type id, not by an object, so the answer is the same for
            // every call within one request.
            var objectType = _Repository.Model.ObjectsTypes.GetById(_Repository.Context.TypeId);
            if (objectType == null)
            {
                // An unknown context type counts as not a technology rather than an error.
                return false;
            }

            // A technology type name missing from the model also yields false.
            var technologyType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
            return technologyType != null && objectType.IsDerivedFrom(technologyType);
        }

        /// <summary>
        /// Проверить наличие связанной операции с карточкой Marker
        /// </summary>
        /// <param name="parentObj">Родительский объект</param>
        /// <param name="linkType">Тип создаваемой связи</param>
        /// <param name="cancellationToken"></param>
        private async Task<bool> CheckLinkedOperationForMarker(ITechObject parentObj, ITechObjectsTypesLink linkType, CancellationToken cancellationToken)
        {
            // Returns true only when the parent is an operation, the template-oper link type
            // constant is non-empty, the parent has at least one template-oper static link to
            // another operation, and the type link being added carries the lock marker. Any other
            // combination allows the change.
            if (parentObj.IsInstanceOf(_COMMON_OPERATION_TYPE)
                && !string.IsNullOrEmpty(_TEMPLATE_OPER_LINK_TYPE))
            {
                // The query passes an empty string for the second link type argument and is
                // filtered again in memory to links that start at the parent.
                var links = await _Repository.ObjectsStaticLinks.Find(parentObj, _TEMPLATE_OPER_LINK_TYPE, string.Empty, TechObjectsTypesLinkDirection.Direct, cancellationToken);
                var idList = links.Where(usesLink => usesLink.Object1.Id == parentObj.Id && usesLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE)).Select(usesLink => usesLink.Object2.Id).ToList();
                if (idList.Any() && CheckExistingTtpOperLinkLockMarker(linkType))
                {
                    return true;
                }
            }

            return false;
        }

        // POST /api/objects/{id}/children/add-moving?data=...
        /// <summary>
        /// Добавить перемещение потомков объекта
        /// </summary>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="request">Данные о перемещаемых объектов</param>
        /// <param name="cancellationToken"></param>
        [HttpPost("add-moving")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult<IReadOnlyList<MoveObjectsResponseDto>>> AddMoving([FromRoute] int id, [FromBody] MoveObjectRequestDto request, CancellationToken cancellationToken)
        {
            // если список перемещаемых объектов пуст возвращаем фиктивный ответ
            var dtosList = new List<MoveObjectsResponseDto>();
            // Moves children from their current parents to the parent in the route. It checks that
            // all links exist, validates every move, then recreates each link under the new parent
            // and renumbers both the new and the old parents.
            if (request.Objects.Count == 0)
            {
                return new ActionResult<IReadOnlyList<MoveObjectsResponseDto>>(dtosList);
            }

            // собираем id-шники перемещаемых объектов
            var linksIdList = request.Objects
                .Select(item => item.LinkId)
                .Distinct()
                .ToList();

            // выполняем загрузку перемещаемых объектов
            var links = await _Repository.ObjectsLinks.GetByIds(linksIdList, cancellationToken);
            // Ids are deduplicated before loading, so a link listed twice counts once. Any id the
            // repository did not return makes the whole request fail with 404 before anything
            // changes.
            if (links.Count != linksIdList.Count)
            {
                return Problem(Resources.NotFoundLinkById, statusCode: 404);
            }

            var parentObj = await _Repository.Objects.GetById(id, cancellationToken);
            if (parentObj is null)
            {
                return Problem(Resources.NotFoundParentObjectById, statusCode: 404);
            }

            // если принимающего объекта нет в репозитории
            ITechObjectsLink? targetLink = request.TargetLinkId.HasValue ? await _Repository.ObjectsLinks.GetById(request.TargetLinkId.Value, cancellationToken) : null;
            // A target id that resolves to nothing is 404. No target id simply means no
            // reordering.
            if (request.TargetLinkId.HasValue && targetLink is null)
            {
                return Problem(Resources.NotFoundLinkById, statusCode: 404);
            }

            // выполняем валидацию перемещаемых объектов
            var errors = await ValidateMovingObjects(parentObj, targetLink, links, cancellationToken);
            // Validation errors are returned with 200 and the error entries as the body, and no
            // link is changed.
            if (errors.Count > 0)
            {
                return Ok(errors);
            }

            // если хранимый объект является объектом шаблонной технологии, то мы удаляем и добавляем связь объекта, чтобы добавить в область шаблонов и нормализовать данные
            // иначе просто делаем Copy с помощью репозитория     
            ITechObject? technology = null;
            // Resolved after validation so that a missing or non-technology context object is
            // reported only for otherwise valid moves.
            var technologyType = TechTemplatedType.None;
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology == null)
                {
                    return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
                }

                if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                {
                    return Problem(Resources.ThisObjectIsNotTechnology, statusCode: 422);
                }

                technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            var oldParentFilters = new List<(ITechObject Parent, string Filter)>();
            foreach (var item in request.Objects)
            {
                // First cannot miss here, because every item's LinkId was among the ids whose
                // links all loaded.
                var oldLink = links.First(link => link.Id == item.LinkId);
                var movingObject = oldLink.Object2;

                // если хранимый объект является объектом шаблонной технологии - создаём связь шаблонно, обогащаем информацию о связи
                ITechObjectsLink? newLink;
                // A templated type other than None is only possible when IsObjectTypeTechnology
                // was true and technology was found, so technology is non-null in this branch.
                if (technologyType != TechTemplatedType.None)
                {
                    var result = await _Repository.TemplateManager.AddMovingObject(technology, parentObj, oldLink, cancellationToken);
                    newLink = result.Link;
                    // Only a Prototype technology reorders through the template manager here; a
                    // Derived one keeps the order the template manager produced.
                    if (technologyType == TechTemplatedType.Prototype && newLink != null && targetLink != null && targetLink.ObjectsTypesLink.IsOrdered && newLink.ObjectsTypesLink.IsOrdered && newLink.Object1.Id == targetLink.Object1.Id)
                    {
                        await _Repository.TemplateManager.ChangeLinkOrder(newLink, targetLink, technology, cancellationToken);
                    }
                }
                else
                {
                    // Attributes are read from the old link before the copy and the delete,
                    // because the old link is gone once DeleteById runs.
                    var attributes = await oldLink.Attributes.GetAll(cancellationToken);
                    newLink = await _Repository.ObjectsLinks.CreateCopy(oldLink, parentObj, movingObject, cancellationToken);
                    var oldLinkDeleted = false;
                    try
                    {
                        if (attributes is not null)
                        {
                            // Attributes with Id -1 are left out of the value copy.
                            await newLink.CopyAttributesValues(attributes.Where(attr => attr.Id != -1).ToList(), cancellationToken);
                        }
                        // The old link is deleted only after the new link and its attribute values
                        // exist; the flag records that step for the catch block.
                        await _Repository.ObjectsLinks.DeleteById(oldLink.Id, cancellationToken);
                        oldLinkDeleted = true;
                        if (targetLink != null && targetLink.ObjectsTypesLink.IsOrdered && newLink.ObjectsTypesLink.IsOrdered && newLink.Object1.Id == targetLink.Object1.Id)
                        {
                            await newLink.ChangeOrder(targetLink.Order, cancellationToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        // если во время создания мувинга произошел catch то удаляесяс созданная связь, чтобы она не осталась без источника, откат сессии не помогает т.к. произошел await
                        if (!oldLinkDeleted)
                        {
                            // If the failure came before the old link was deleted, the new link is
                            // removed so the object is not linked under two parents. After the
                            // deletion the new link is kept.
                            await _Repository.ObjectsLinks.DeleteById(newLink.Id, cancellationToken);
                        }
                        // Any failure in a move stops the loop with 422 and the exception message.
                        // Moves finished in earlier iterations stay, and no renumbering runs.
                        return Problem(ex.Message, statusCode: 422);
                    }
                }

                // если новая связь создана, сохраняем информацию о ней
                if (newLink != null)
                {
                    // A templated move that returns no link adds no entry, so the response can
                    // have fewer entries than the request.
                    dtosList.Add(new MoveObjectsResponseDto
                    {
                        Link = newLink.ToDto()
                    });
                }

                // обогащаем список для выполнения дальнейших операций по фильтрации над связями
                oldParentFilters.Add((oldLink.Object1, item.FilterFrom));
            }

            // выполняем пересчёт порядковых номеров объектов которые перенесли из старого родителя в новый
            var oldParentFiltersConvert = oldParentFilters.DistinctBy(item => item.Parent.Id).ToList();                
            // One semaphore with Globals.BatchSize permits bounds the parallel renumbering of old
            // parents in whichever branch runs; only one of the two branches can run, since the
            // type cannot be both None and Prototype.
            var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
            // The new parent is renumbered first and alone. Then each distinct old parent is
            // renumbered with the FilterFrom of its first item, since DistinctBy keeps the first
            // pair per parent id.
            if (technologyType == TechTemplatedType.None)
            {
                // обрабатываем объекты родителя с идентификатором id
                await parentObj.RenumerateChildren(request.FilterTo, cancellationToken);

                var tasks = new List<Task>();
                foreach (var oldParentFilter in oldParentFiltersConvert)
                {
                    // Waiting for a permit before starting each task caps concurrent renumbering
                    // at BatchSize; the continuation releases the permit whether the task
                    // succeeded or failed.
                    await semaphore.WaitAsync(cancellationToken);

                    tasks.Add(Task.Run(async () => 
                    {
                        await oldParentFilter.Parent.RenumerateChildren(oldParentFilter.Filter, cancellationToken);
                    }, cancellationToken).ContinueWith((task) => semaphore.Release(), cancellationToken));
                }

                // обрабатываем объекты родителей откуда объекты перенесли
                await Task.WhenAll(tasks);
            }

            // Derived technologies skip renumbering of both the new and the old parents.
            if (technologyType == TechTemplatedType.Prototype && technology != null)
            {
                // выполняем операции над новым родителем
                await _Repository.TemplateManager.RenumerateChildrenInPrototypeTechnology(technology, parentObj, request.FilterTo, cancellationToken);

                var tasks = new List<Task>();
                foreach (var oldParentFilter in oldParentFiltersConvert)
                {
                    await semaphore.WaitAsync(cancellationToken);

                    tasks.Add(Task.Run(async () =>
                    {
                        await _Repository.TemplateManager.RenumerateChildrenInPrototypeTechnology(technology, oldParentFilter.Parent, oldParentFilter.Filter, cancellationToken);
                    }, cancellationToken).ContinueWith((task) => semaphore.Release(), cancellationToken));
                }

                // выполняем операции над объектами которые как были перенесены
                await Task.WhenAll(tasks);
            }

            // The response lists the new links of successful moves in request order.
            return Ok(dtosList);
        }

        /// <summary>
        /// Провалидировать перемещаемые объекты
        /// </summary>
        /// <param name="parentObj">Конечный родитель</param>
        /// <param name="targetLink">Связь, перед которой необходимо переместить дочерний объект</param>
        /// <param name="oldLinks">Перемещаемые связи</param>
        private async Task<List<MoveObjectsResponseDto>> ValidateMovingObjects(ITechObject parentObj, ITechObjectsLink? targetLink, IReadOnlyList<ITechObjectsLink> oldLinks, CancellationToken cancellationToken)
        {
            // Returns one entry per problem and never changes data: an entry for an unordered
            // target type link, then one per moving link that fails any check, in input order.
            var errors = new List<MoveObjectsResponseDto>();

            // если принимающий объект задан, но его линк не упорядочен, сразу записываем ошибку
            if (targetLink != null && !targetLink.ObjectsTypesLink.IsOrdered)
            {
                errors.Add(new MoveObjectsResponseDto
                {
                    Link = null,
                    ErrorsMessages = { Resources.LinkTypePropertyNotDefinedBetweenObjectTypes }
                });
            }

            // валидацию можно выполнить параллельно для каждого линка по отдельности
            List<Task<MoveObjectsResponseDto?>> tasks = new();
            // Each link's checks run on the thread pool with at most BatchSize in flight; links
            // without errors yield null and are dropped at the end.
            var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
            foreach (var item in oldLinks)
            {
                await semaphore.WaitAsync(cancellationToken);

                tasks.Add(Task.Run(async () =>
                {
                    var itemErrors = new List<string>();

                    // всё упирается в вершину, чтобы связь robject закрепить корректно
                    if (! (await _Repository.ObjectsLinks.FindObjectsPath(_Repository.Context.ObjectId, item.Object2.Id, cancellationToken)).Any())
                    {
                        // An empty path from the context object to the moving object means the
                        // object lies outside the current context tree, and the move is refused.
                        itemErrors.Add(Resources.ProhibitedMovementBetweenProjects);
                    }

                    var linkedObj = item.Object2;
                    // The link type of the existing link must also be allowed between the new
                    // parent's type and the moving object's type in the direct direction.
                    var linkType = _Repository.Model.ObjectsTypesLinks.Find(parentObj.Type.Id, linkedObj.Type.Id, item.ObjectsTypesLink.LinkType.Id, TechObjectsTypesLinkDirection.Direct)?.FirstOrDefault();
                    if (linkType == null)
                    {
                        itemErrors.Add(Resources.CannotAddLinkByThisTypeToObjects);
                    }
                    else if (await CheckLinkedOperationForMarker(parentObj, linkType, cancellationToken))
                    {
                        // The marker guard runs only when a type link exists, so one link gets at
                        // most one of these two messages.
                        itemErrors.Add(Resources.MoveObjectRestrictedByModelSettings);
                    }

                    // если список ошибок не пуст, то выполняем добавление ошибки в dto-шку
                    return itemErrors.Count > 0
                        ? new MoveObjectsResponseDto
                        {
                            Link = null,
                            ErrorsMessages = itemErrors
                        }
                        : null;
                }, cancellationToken).ContinueWith((task) =>
                {
                    semaphore.Release();

                    // The continuation releases the permit and passes the inner result through.
                    // Accessing Result rethrows a failure of the check body, so WhenAll below
                    // fails with it.
                    return task.Result;
                }, cancellationToken));
            }                
            
            await Task.WhenAll(tasks);
            // Reading Result is safe here because WhenAll has already completed every task.
            errors.AddRange(tasks.Select(task => task.Result).Where(item => item != null));
            return errors;
        }

        // POST /api/objects/{id}/children/add-polynom-binded?data=...
        /// <summary>
        /// Добавить дочернии объекты источников к объекту
        /// </summary>
        /// <param name="context">Контекст данных</param>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="data">Данные о добавляемых объектах источниках</param>
        /// <param name="cancellationToken"></param>        
        [HttpPost("add-polynom-binded")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ValidationProblemDetails), 422)]
        public async Task<ActionResult<List<AddChildPolynomBindedObjectResponseDto>>> AddPolynomBinded([FromHeader(Name = "tech-data-context")] TechDataContextDto? context, [FromRoute] int id, [FromBody] AddChildPolynomBindedObjectRequestDto data, CancellationToken cancellationToken)
        {
            // Links existing objects as children of the route object. Each item is checked and
            // linked on its own; the parent's children are renumbered once at the end.
            var linksResult = new List<AddChildPolynomBindedObjectResponseDto>();

            //Ищем объект потомок, к которому будем добавлять новые
            var parentObject = await _Repository.Objects.GetById(id, cancellationToken);
            if (parentObject is null)
            {
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            }

            ITechObject? technology = null;
            // These are assigned inside the loop, so the values from the last item that reached
            // the technology check decide which renumbering runs after the loop. An empty object
            // list leaves them at None and null, and direct renumbering still runs.
            var technologyType = TechTemplatedType.None;
            foreach (var obj in data.Objects)
            {
                var result = new AddChildPolynomBindedObjectResponseDto();
                var childObject = await _Repository.Objects.GetById(obj.Id, cancellationToken);
                if (childObject is null)
                {
                    result.Link = null;
                    // A missing child or type link adds an error entry and moves on to the next
                    // item.
                    result.ErrorsMessages.Add(string.Format(Resources.FailedToCreateLink, string.Format(Resources.NotFoundObjectById)));
                    linksResult.Add(result);

                    continue;
                }

                // The type link must connect the parent's type to this child's actual type with
                // the requested link type id.
                var typesLink = _Repository.Model.ObjectsTypesLinks.FirstOrDefault(item => item.LinkType.Id == data.LinkTypeId && item.ObjectType1.Id == parentObject.Type.Id && item.ObjectType2.Id == childObject.Type.Id);
                if (typesLink is null)
                {
                    result.Link = null;
                    result.ErrorsMessages.Add(string.Format(Resources.FailedToCreateLink, string.Format(Resources.NotFoundLinkTypeById)));
                    linksResult.Add(result);
                    
                    continue;
                }
                else if (await CheckLinkedOperationForMarker(parentObject, typesLink, cancellationToken))
                {
                    // The marker guard stops the whole request with a validation problem; links
                    // added for earlier items stay.
                    return ValidationProblem(Resources.AddObjectRestrictedByModelSettings);
                }

                // The technology is looked up again for every item that passed the checks above.
                if (IsObjectTypeTechnology())
                {
                    technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                    if (technology == null)
                    {
                        return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
                    }

                    if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                    {
                        return Problem(Resources.ThisObjectIsNotTechnology, statusCode: 422);
                    }

                    technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
                }

                // если таблица ObjectsLinks уже содержит такую связь - связываем объекты через таблицу ObjectsStaticLinks
                if (technologyType != TechTemplatedType.None && technology != null)
                {
                    var linkResult = await _Repository.TemplateManager.AddChildObject(technology, parentObject, childObject, typesLink.LinkType, cancellationToken);
                    if (linkResult is { Link: not null })
                    {
                        result.Link = linkResult.Link.ToDto();
                    }
                    // The target link comes from the request item itself and is compared on
                    // ordering and shared parent before the template manager reorders the new
                    // link.
                    if (obj.TargetLink != null && linkResult?.Link?.ObjectsTypesLink.IsOrdered == true && obj.TargetLink.ObjectsTypesLink.IsOrdered && obj.TargetLink.Object1.Id == linkResult.Link.Object1.Id)
                    {
                        await _Repository.TemplateManager.ChangeLinkOrder(linkResult.Link, obj.TargetLink, technology, cancellationToken);
                    }
                }
                else
                {
                    // Outside a templated technology, a direct link is created. A null result
                    // records an error entry and skips reordering and attribute setting.
                    var link = await parentObject.Links.Create(childObject, typesLink.LinkType, cancellationToken);
                    if (link == null)
                    {
                        result.Link = null;
                        result.ErrorsMessages.Add(Resources.FailedToCreateLink);
                        linksResult.Add(result);

                        continue;
                    }
                    if (obj.TargetLink != null && obj.TargetLink.ObjectsTypesLink.IsOrdered && link.ObjectsTypesLink.IsOrdered && link.Object1.Id == obj.TargetLink.Object1.Id)
                    {
                        await link.ChangeOrder(obj.TargetLink.Order, cancellationToken);
                    }
                    
                    // For each requested attribute, the link's attributes are reloaded and matched
                    // by id. Ids that match nothing are ignored without an error.
                    foreach (var attribute in obj.Attributes)
                    {
                        var attr = (await link.Attributes.GetAll(cancellationToken)).FirstOrDefault(item => item.Id == attribute.Id);
                        if (attr != null)
                        {
                            await attr.SetValue(attribute.Value, cancellationToken);
                        }
                    }

                    result.Link = link.ToDto();
                }
                
                // Entries without a link are collected here but removed when the response is
                // built, so the client only receives successfully created links.
                linksResult.Add(result);
            }

            // Пересчитывыем номера объектов у родителя
            if (technologyType == TechTemplatedType.None)
            {
                await parentObject.RenumerateChildren(data.Filter, cancellationToken);
            }
            // Renumbering follows the templated type as in the other write endpoints: None
            // directly, Prototype through the template manager, and Derived not at all.
            if (technologyType == TechTemplatedType.Prototype && technology != null)
            {
                await _Repository.TemplateManager.RenumerateChildrenInPrototypeTechnology(technology, parentObject, data.Filter, cancellationToken);
            }

            //Возвращаем результаты обработки данного метода для обработки ошибок на стороне клиента
            return Ok(linksResult.Where(item => item.Link != null).ToList());
        }

        // POST /api/objects/{id}/children/renumerate?data=...
        /// <summary>
        /// Пересчитать порядковые номера подчиненных объектов
        /// </summary>
        /// <param name="context">Контекст данных</param>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="data">Данные для пересчёта</param>
        /// <param name="cancellationToken"></param>
        [HttpPost("renumerate")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        public async Task<ActionResult> RenumerateChildren([FromHeader(Name = "tech-data-context")] TechDataContextDto? context, [FromRoute] int id, [FromBody] RenumerateChildObjectsRequestDto data, CancellationToken cancellationToken)
        {
            // Renumbers the direct children of an object with either one requested numerator or
            // all numerators suitable for the object's type.
            var currentObj = await _Repository.Objects.GetById(id, cancellationToken);
            if (currentObj is null)
            {
                return Problem(Resources.NotFoundParentObjectById, statusCode: 404);
            }

            // A given NumeratorId that matches no numerator yields null and so 404. Without an id,
            // the model's suitable numerators for the object's type are used, and an empty list
            // leads to 204.
            var numerators = data?.NumeratorId != null
                ? _Repository.Model.Numerators.GetById(data!.NumeratorId!.Value) is { } numerator
                    ? new List<ITechNumerator> { numerator }
                    : null
                : _Repository.Model.Numerators.GetSuitableNumerators(currentObj.Type);

            if (numerators is null)
            {
                return Problem(Resources.NotFoundNumeratorById, statusCode: 404);
            }
            
            if (numerators.Count == 0)
            {
                return NoContent();
            }

            var typedLinks = await _Repository.ObjectsLinks.GetObjectLinks(currentObj, TechObjectsTypesLinkDirection.Direct, cancellationToken);

            // An object with no direct links has nothing to renumber and gets 204.
            if (typedLinks.Count == 0)
            {
                return NoContent();
            }
            
            // Объекты уже должны быть отсортированы к моменту попадания в NumerationController для фиксации итогового порядка объектов, 
            // но в случае если переданный фильтр не обеспечивает такую сортировку или отсутствует мы выполняем дополнительную сортировку объектов
            var sortedLinks = _Repository.BatchOperations.SortLinks(typedLinks, data?.Filter);
            
            // The links are first put in the order implied by the request filter. That sort covers
            // requests whose filter does not already fix the order or that send no filter.
            try
            {
                await _Repository.BatchOperations.RenumerateLinks(sortedLinks, numerators, cancellationToken);
            }
            catch (Exception exc)
            {
                // Any failure while renumbering is reported as 422 with the exception's message.
                return Problem(exc.Message, statusCode: 422);
            }

            // Success returns 200 with no body.
            return Ok();
        }
    }
}
