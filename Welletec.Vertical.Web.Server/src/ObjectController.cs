/*
 * Exposes POST endpoints under /api/objects/{id} that act on one stored object: verifying it with
 * its subtree, deleting it, reading its info, checkout, documents, linked objects, parents and
 * states, creating a version, connecting a technology and running a named type function. Most
 * actions first load the object through the injected repository and return a 404 problem when it
 * is missing, then hand the work to repository services. Several actions read the repository's
 * Context (ObjectId, TypeId) and call IsObjectTypeTechnology, which compares against
 * _COMMON_TECHNOLOGY_TYPE as filled by the constructor. Verification walks request trees through
 * VerifyTreeItemsRecursive, which resolves links from a list that Verify preloads and keeps only
 * branches that carry messages.
 */
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// The int route constraint means a non-numeric id never reaches these actions, and Authorize
    /// makes every action require an authenticated caller.
    /// </summary>
    [ApiController]
    [Route("/api/objects/{id:int}")]
    [Authorize]
    [SwaggerTag("Object")]
    public class ObjectController : ControllerBase
    {
        /// <summary>
        /// The single gateway to objects, links, model metadata, the request context and the
        /// template manager, shared by every action and private helper below.
        /// </summary>
        private readonly ITechDataRepository _Repository;
        private readonly ProfilesClient _ProfilesClient;
        /// <summary>
        /// Starts empty. The constructor passes this controller to FillConstantFieldsValues, and
        /// whatever value the field holds afterwards is the type name that IsObjectTypeTechnology
        /// and the IsInstanceOf checks compare against.
        /// </summary>
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;


        public ObjectController(ITechDataRepository repository, ProfilesClient profilesClient)
        {
            _Repository = repository;
            // Must come after _Repository is assigned, because it reads the model's constants from
            // it. It runs before any action, so the technology checks never see the field before
            // this step.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
            _ProfilesClient = profilesClient;
        }

        /// <summary>
        /// Верификация объекта, дочерних и связанных объектов.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Результаты верификации.</returns>
        [HttpPost("verify")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IReadOnlyList<TechVerificationResultDto>>> Verify([FromRoute] int id, [FromBody] VerifyObjectRequestDto request, CancellationToken cancellationToken)
        {
            // The route object is only checked for existence and, when no model is sent, used as
            // the starting point. A missing object answers 404 before the body is looked at.
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            // The request model picks the mode: null means verify everything linked upward from
            // the object, while a given model means verify exactly the tree the caller sent.
            var model = request.Model;
            if (model is null)
            {
                // Each upward link becomes a root item without children, so each root verifies
                // only that link's Object2. The same link list is passed as the lookup table, and
                // the recursion finds each link again by its id.
                var links = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Up, cancellationToken);
                List<TechVerificationResultDto> response = new();
                foreach (var link in links)
                {
                    // Link must be filled here, because VerifyTreeItemsRecursive resolves the
                    // object through treeItem.Link.Id against the links list. An item without a
                    // Link would instead be loaded through SourceObject.Id.
                    var result = await VerifyTreeItemsRecursive(links, new TechObjectsTreeItemDto()
                    {
                        SourceObject = link.Object2.ToDto(),
                        Link = link.ToDto(),
                    }, cancellationToken);
                    // A null result means the object produced no messages and had no children with
                    // messages, or its link could not be resolved. Such roots are left out of the
                    // response.
                    if (result != null)
                        response.Add(result);
                }
                return Ok(response);
            }
            else
            {
                List<TechVerificationResultDto> response = new();
                // Items that carry a link, at any depth of the tree, contribute ids here. Items
                // without a link are loaded by object id inside the recursion.
                IEnumerable<TechObjectsTreeItemDto> AllItems(IEnumerable<TechObjectsTreeItemDto> items) => items.SelectMany(item => AllItems(item.Items ?? new List<TechObjectsTreeItemDto>()).Prepend(item));
                // AllItems flattens the tree depth-first, with each parent placed before its
                // children and a null Items list read as empty. For example, root A with child B,
                // which has child C, yields A, B, C. Only items with a Link supply ids, and all
                // those links are loaded in one GetByIds call. The recursion then matches by id,
                // so an item whose link is not returned is dropped together with its subtree.
                var linksIds = AllItems(model.Items).Where(item => item.Link != null).Select(LinkMapper.Map).Select(link => link.Id).ToList();
                var links = await _Repository.ObjectsLinks.GetByIds(linksIds, cancellationToken);
                // Only top-level items are started here. The recursion descends into each item's
                // Items list, so children are not visited twice.
                foreach (var item in model.Items)
                {
                    var result = await VerifyTreeItemsRecursive(links, item, cancellationToken);
                    if (result != null)
                        response.Add(result);
                }
                return Ok(response);
            }
        }

        /// <summary>
        /// Удаление объекта.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="data">Дополнительные данные.</param>
        /// <returns>Признак успешной операции.</returns>
        [HttpPost("delete")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult<DeleteObjectResponseDto>> DeleteObject([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] DeleteObjectRequestDto data, CancellationToken cancellationToken)
        {
            // The route object must exist even when the request names a link, because the 404
            // check comes before any look at the body.
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            // With no LinkId, the object may only be deleted on its own if no ParentId was given
            // either. A ParentId without a LinkId is answered with 422.
            if (data.LinkId is null)
            {
                if (data.ParentId is null)
                    return await DeleteStandaloneObject(obj, cancellationToken);
                return Problem(Resources.LinkIdIsEmpty, statusCode: 422);
            }

            // The link named in the body is what gets deleted or detached. The route id is not
            // compared with the link's ends.
            var link = await _Repository.ObjectsLinks.GetById(data.LinkId.Value, cancellationToken);
            if (link is null)
                return Problem(Resources.NotFoundLinkById, statusCode: 404);


            // technology stays null and the type stays Normal unless the context type derives from
            // the technology type. The technology! below relies on this, because Prototype can
            // only be assigned inside that branch.
            ITechObject? technology = null;
            TechTemplatedType templatedType = TechTemplatedType.Normal;
            if (IsObjectTypeTechnology())
            {
                // The technology is the context object, not the route object. Here a missing or
                // wrong-typed technology throws InvalidOperationException, whereas CreateVersion
                // returns problems for the same cases.
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology is null)
                    throw new InvalidOperationException(Resources.NotFoundTechnologyById);
                if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                    throw new InvalidOperationException(Resources.ThisObjectIsNotTechnology);
                templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            // Only a Prototype technology goes through the template manager. Normal, Database and
            // any other value take the plain link deletion.
            var result = templatedType switch
            {
                TechTemplatedType.Prototype => await _Repository.TemplateManager.DeleteObjectFromPrototypeTechnology(technology!, link, cancellationToken),
                _ => await _Repository.Objects.Delete(link, true, cancellationToken),
            };
            // Children of the link's Object1 are renumbered with the request's Filter after the
            // delete call, whatever WasDelete reports.
            await link.Object1.RenumerateChildren(data.Filter, cancellationToken);
            return Ok(new DeleteObjectResponseDto()
            {
                Object = result.Object,
                WasDelete = result.WasDelete,
                ErrorsMessages = result.ErrorsMessages,
            });
        }
        /// <summary>
        /// Получение свойств объекта.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Результирующая модель представления.</returns>
        [HttpPost("get-info")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<TechObjectInfoDto>> GetObjectInfo([FromRoute] int id, CancellationToken cancellationToken)
        {
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(string.Empty, statusCode: 404);
            var info = await obj.GetInfo(cancellationToken);
            // An object without info still answers 200, with an empty DTO, so callers cannot tell
            // that case from an object whose info is blank.
            if (info is null)
                return Ok(new TechObjectInfoDto());
            var dto = info.ToDto();
            // The display name always comes from the object's own Name, replacing whatever the
            // info mapping put there.
            dto.DisplayName = obj.Name;
            return Ok(dto);
        }
        /// <summary>
        /// Возвращает идентификатор состояния "проверен" для объекта.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Идентификатор состояния "проверен".</returns>
        [HttpPost("get-checkout")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Text.Plain)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<string>> GetObjectCheckout([FromRoute] int id, CancellationToken cancellationToken)
        {
            // The object is not loaded or checked first. When no checkout exists for the id, Ok
            // receives null instead of an id string.
            var result = await _Repository.Checkouts.GetByObjectId(id, cancellationToken);
            return Ok(result?.Id.ToString());
        }
        /// <summary>
        /// Получение списка документов объекта.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Список документов объекта.</returns>
        [HttpPost("get-documents")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IReadOnlyList<TechObjectsTreeItemDto>>> GetObjectDocuments([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, CancellationToken cancellationToken)
        {
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(string.Empty, statusCode: 404);
            // Only downward links whose Object2 has a type marked IsDocument in the model are
            // kept. The list of document type ids is rebuilt on every call.
            var links = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Down, cancellationToken);
            var docTypes = _Repository.Model.ObjectsTypes.Where(item => item.IsDocument).Select(item => item.Id).ToList();
            links = links.Where(item => docTypes.Contains(item.Object2.Type.Id)).ToList();
            // A concurrent bag is used because the tasks below add to it in parallel, so the order
            // of the returned list is not tied to the order of the links.
            var dtos = new ConcurrentBag<TechObjectsTreeItemDto>();
            // With no document links the method returns early, before any technology lookup, so a
            // bad technology context raises no error in that case.
            if (links.Count == 0)
                return Ok(dtos.ToList());
            ITechObject? technology = null;
            TechTemplatedType templatedType = TechTemplatedType.Normal;
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology is null)
                    throw new InvalidOperationException(Resources.NotFoundTechnologyById);
                if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                    throw new InvalidOperationException(Resources.ThisObjectIsNotTechnology);
                templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            // Every link starts as NotExist. Only a Database technology replaces the whole
            // dictionary with the template manager's states, and the indexer below then throws
            // KeyNotFoundException for any link id missing from that result.
            Dictionary<int, TechObjectTemplatedStates> templatedStates = new();
            foreach (var link in links)
                templatedStates.Add(link.Id, TechObjectTemplatedStates.NotExist);
            if (templatedType == TechTemplatedType.Database)
                templatedStates = await _Repository.TemplateManager.GetObjectsTemplatedStates(technology!, links.ToList(), cancellationToken);
            List<Task> tasks = new List<Task>();
            // This caps the number of running document tasks at Globals.BatchSize. For example,
            // with a batch size of 4 and 10 links, the fifth iteration waits in WaitAsync until
            // one of the first four tasks has released.
            SemaphoreSlim semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
            for (int i = 0; i < links.Count; ++i)
            {
                // The wait is taken before the task starts and is released by the continuation,
                // which runs whether the task succeeded, faulted or was canceled, so no slot is
                // lost.
                await semaphore.WaitAsync();

                // link is declared inside the loop and the state is read here on the request flow,
                // so each task captures its own link and its precomputed state rather than a
                // shared loop variable.
                var link = links[i];
                var documentState = (int)templatedStates[link.Id];
                tasks.Add(Task.Run(async () =>
                {
                    var result = new TechObjectsTreeItemDto()
                    {
                        SourceObject = link.Object2.ToDto(),
                        Link = link.ToDto(),
                    };
                    result.SourceObject.TemplatedState = documentState;
                    var stringValue = await link.Object2.ToStringAsync();
                    if (!string.IsNullOrEmpty(stringValue))
                        result.SourceObject.DisplayName = stringValue;
                    dtos.Add(result);
                }, cancellationToken)
                .ContinueWith(t => { semaphore.Release(); return t; }).Unwrap());
            }
            // WhenAll waits for every task and rethrows if any of them failed, so a single failed
            // ToStringAsync fails the whole request.
            await Task.WhenAll(tasks);

            return Ok(dtos.ToList());
        }
        /// <summary>
        /// Получение списка связанных объектов.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="data">Дополнительные данные.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Связанные объекты.</returns>
        [HttpPost("get-linked-objects")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IReadOnlyList<TechObjectsLinkDto>>> GetObjectLinkedObjects([FromRoute] int id, [FromBody] GetLinkedObjectsRequestDto data, CancellationToken cancellationToken)
        {
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            // ReverseDirection searches upward and then tests Object1, the other end of the link.
            // The default searches downward and tests Object2.
            var direction = data.ReverseDirection ? TechObjectsTypesLinkDirection.Up : TechObjectsTypesLinkDirection.Down;
            var found = (await _Repository.ObjectsLinks.Find(new List<ITechObject>() { obj }, data.LinksTypes, direction, cancellationToken)).ToList();
            // Filtering happens only when a type or state filter is given. The type filter keeps a
            // link whose target is an instance of any listed type. The state filter compares state
            // names, but a target with no state passes. For example, with ObjectsStates ["A"], a
            // stateless target is kept and a target in state "B" is dropped.
            if (data.ObjectsTypes.Any() || data.ObjectsStates.Any())
                found = found.Where(link =>
                {
                    if (data.ObjectsTypes.Any())
                    {
                        var objectToCheck = data.ReverseDirection ? link.Object1 : link.Object2;
                        var typeFound = data.ObjectsTypes.Exists(objectType => objectToCheck.IsInstanceOf(objectType));
                        if (typeFound is false)
                            return false;
                    }
                    var linkedObject = data.ReverseDirection ? link.Object1 : link.Object2;
                    if (data.ObjectsStates.Any() && linkedObject.State is not null)
                        return data.ObjectsStates.Contains(linkedObject.State.Name);
                    return true;
                }).ToList();

            return Ok(found.Select(LinkMapper.Map).ToList());
        }
        /// <summary>
        /// Получение объектов-родителей.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Список объектов-родителей.</returns>
        [HttpPost("get-parents")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IReadOnlyList<TechObjectsTreeItemDto>>> GetParentObjects([FromRoute] int id, CancellationToken cancellationToken)
        {
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(string.Empty, statusCode: 404);
            // Each upward link becomes one item whose source is the link's Object1, the parent
            // side, with the link attached so the caller knows which connection it came from.
            var links = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Up, cancellationToken);
            var treeList = new List<TechObjectsTreeItemDto>();
            foreach (var item in links)
            {
                var treeItemDto = new TechObjectsTreeItemDto()
                {
                    SourceObject = item.Object1.ToDto(),
                };
                treeItemDto.Link = item.ToDto();
                treeList.Add(treeItemDto);
            }
            return Ok(treeList);
        }
        /// <summary>
        /// Создание новой версии.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="data">Дополнительные данные.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Результаты операции.</returns>
        [HttpPost("create-version")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult<CreateVersionResponseDto>> CreateVersion([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute][Required] int id, [FromBody] CreateVersionRequestDto data, CancellationToken cancellationToken)
        {
            ITechObjectsLink? parentLink = null;
            var links = new List<ITechObjectsLink>();
            // When link ids are sent, every one of them must be found, otherwise the answer is
            // 404. The check only tests membership, so a repeated id such as [5, 5] passes when
            // link 5 exists.
            if (data.LinksIds is not null && data.LinksIds.Count > 0)
            {
                var linksFound = await _Repository.ObjectsLinks.GetByIds(data.LinksIds, cancellationToken);
                links = linksFound.ToList();
                var foundIds = new HashSet<int>(links.Select(item => item.Id));
                if (!data.LinksIds.All(item => foundIds.Contains(item)))
                    return Problem(Resources.NotFoundLinkById, statusCode: 404);
                // In dynamic mode, a positive RuleId, each link needs a dynamic counterpart that
                // satisfies the rule, and the counts must match. The dynamic links then replace
                // the plain ones for the rest of the method.
                if (_Repository.Context.DynamicModeSettings.RuleId > 0)
                {
                    var dynamicLinks = await _Repository.ObjectsDynamicLinks.GetDynamicLinks(links, cancellationToken);
                    if (dynamicLinks.Count() != links.Count || dynamicLinks.Any(item => !item.DynamicModeStatus.SatisfiesDynamicRule))
                        return Problem(Resources.IncorrectSequenceOfLinks, statusCode: 422);
                    links = dynamicLinks.Select(item => (ITechObjectsLink)item).ToList();
                }
                // The hierarchy is checked on the final list, the dynamic one when dynamic mode
                // applies, and a failure gives the same 422 as a dynamic rule failure.
                if (!_Repository.BatchOperations.IsHierarchyValid(links, false))
                    return Problem(Resources.IncorrectSequenceOfLinks, statusCode: 422);
                // The parent link is taken from the loaded list only when its id was among
                // LinksIds, and then it must be the first link of the list, otherwise the answer
                // is 422.
                if (data.ParentLinkId.HasValue && foundIds.Contains(data.ParentLinkId.Value))
                    parentLink = links.FirstOrDefault(item => item.Id == data.ParentLinkId.Value);
                if (parentLink is not null && parentLink.Id != links[0].Id)
                    return Problem(Resources.ThisLinkNotApplyToObject, statusCode: 422);
            }
            // A ParentLinkId that is outside LinksIds, or sent without any links, is loaded on its
            // own. If it is not found, parentLink stays null and the object is loaded by id alone.
            if (parentLink is null && data.ParentLinkId.HasValue)
                parentLink = await _Repository.ObjectsLinks.GetById(data.ParentLinkId.Value, cancellationToken);
            ObjectHelper helper = new(_Repository);
            // With a parent link, the helper resolves the object in the context of that link. This
            // call is outside the try below, so its exceptions do not become 422 answers.
            var obj = (parentLink is not null)
                ? await helper.GetObjectWithLinkById(id, parentLink, cancellationToken)
                : await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            TechObjectCreateVersionResult result;
            // Any exception from the technology checks, the version index choice, CreateVersion or
            // the numerator reset is answered with 422 and the exception's message.
            try
            {
                bool isObjectTypeTechnology = IsObjectTypeTechnology();
                // Index 0 is only a placeholder. Both branches overwrite it with the helper's
                // choice, which receives the technology or null together with the requested
                // default segment index.
                var versionSegmentIndexToIncrease = 0;
                if (isObjectTypeTechnology)
                {
                    var technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                    if (technology is null)
                        return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
                    if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                        return Problem(Resources.ThisObjectIsNotTechnology, statusCode: 422);
                    versionSegmentIndexToIncrease = await helper.DetermineVersionSegmentIndexToIncrease(technology, data.DefaultVersionSegmentIndex, cancellationToken);
                    var templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
                    // The templated type is checked after the segment index is chosen. A Prototype
                    // or Database technology is refused with 422 before any version is created.
                    if (templatedType != TechTemplatedType.Normal)
                        return Problem(Resources.TechnologyIsNotNormal, statusCode: 422);
                }
                else
                {
                    versionSegmentIndexToIncrease = await helper.DetermineVersionSegmentIndexToIncrease(null, data.DefaultVersionSegmentIndex, cancellationToken);
                }
                result = await _Repository.Objects.CreateVersion(obj, links, versionSegmentIndexToIncrease, cancellationToken);
                // Если создается новая версия технологии, то сбрасываем у нее нумераторы.
                if (isObjectTypeTechnology && obj.Id == _Repository.Context.ObjectId)
                    await result.TargetObject.Numerators.SetNumerators(Array.Empty<ITechNumerator>(), cancellationToken);
                return Ok(ConvertDto(result));
            }
            catch (Exception ex)
            {
                return Problem(ex.Message, statusCode: 422);
            }
        }
        /// <summary>
        /// Добавление связи с объектом-технологией.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="id">Идентификатор объекта-владельца.</param>
        /// <param name="technologyId">Идентификатор присоединяемой технологии.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Десриптор созданной связи.</returns>
        [HttpPost("connect-technology")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult<TechObjectsLinkDto>> ConnectTechnology([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] int technologyId, CancellationToken cancellationToken)
        {
            // The context object, the technology and the owner are fetched in one call, and a
            // result count different from three answers 404 before the individual lookups.
            var objsIds = new[] { _Repository.Context.ObjectId, technologyId, id };
            var objs = await _Repository.Objects.GetByIds(objsIds, cancellationToken);
            if (objsIds.Length != objs.Count)
                return NotFound(Resources.NotFoundObjectById);
            // The context object plays the database role in ConnectTechnology. These 404s use
            // NotFound with a plain string body instead of a ProblemDetails problem.
            var database = objs.FirstOrDefault(item => item.Id == _Repository.Context.ObjectId);
            if (database is null)
                return NotFound(Resources.NotFoundTechnologyById);
            var technology = objs.FirstOrDefault(item => item.Id == technologyId);
            if (technology is null)
                return NotFound(Resources.NotFoundTechnologyById);
            var owner = objs.FirstOrDefault(item => item.Id == id);
            if (owner is null)
                return NotFound(Resources.NotFoundObjectById);
            var result = await _Repository.TemplateManager.ConnectTechnology(database, owner, technology, cancellationToken);
            return Ok(result.ToDto());
        }
        /// <summary>
        /// Получение состояний объекта.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Состояния.</returns>
        [HttpPost("states/get-available")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IReadOnlyList<TechStateTypeDto>>> GetObjectAvailableStates([FromRoute] int id, CancellationToken cancellationToken)
        {
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(string.Empty, statusCode: 404);
            // The object's own GetStates decides which states are offered, and UpdateObjectState
            // checks against the same list.
            var states = await obj.GetStates(cancellationToken);
            return Ok(states.Select(item => item.ToDto()).ToList());
        }
        /// <summary>
        /// Изменение состояния объекта.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="data">Дополнительные данные.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Результат операции.</returns>
        [HttpPost("states/update")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult> UpdateObjectState([FromRoute] int id, [FromBody] IdentifiableEntityRequestDto data, CancellationToken cancellationToken)
        {
            var obj = await _Repository.Objects.GetById(id, cancellationToken);
            if (obj is null)
                return Problem(string.Empty, statusCode: 404);
            // The state must exist in the model (404 otherwise) and be among the states the object
            // currently allows (422 otherwise). The Contains check relies on the equality of the
            // returned state instances.
            var state = _Repository.Model.StatesTypes.GetById(data.Id);
            if (state is null)
                return Problem(Resources.ThisStateNoInModel, statusCode: 404);
            var states = await obj.GetStates(cancellationToken);
            if (!states.Contains(state))
                return Problem(Resources.ObjectCannotChangedToThisState, statusCode: 422);
            await obj.ChangeState(state, cancellationToken);
            return NoContent();
        }
        /// <summary>
        /// Выполнение функции по имени.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="data">Дополнительные данные.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Результат операции.</returns>
        [HttpPost("type-functions/execute-by-name")]
        [Consumes(MediaTypeNames.Application.Json)]
        [Produces(MediaTypeNames.Application.Json)]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status422UnprocessableEntity)]
        public async Task<ActionResult> ExecuteTypeFunctionByName([FromHeader(Name = "tech-data-context")] TechDataContextDto context, [FromRoute] int id, [FromBody] ExecuteTypeFunctionByNameRequestDto data, CancellationToken cancellationToken)
        {
            // An empty function name is answered with 404, not 422.
            if (string.IsNullOrEmpty(data.FunctionName))
                return Problem(Resources.NoFunctionName, statusCode: 404);
            ITechObject? obj = null;
            // Without a LinkId the object is loaded by id directly. With a LinkId that does not
            // resolve, obj stays null, so the caller gets the object-not-found 404 rather than a
            // link error.
            if (!data.LinkId.HasValue)
            {
                obj = await _Repository.Objects.GetById(id, cancellationToken);
            }
            else
            {
                var link = await _Repository.ObjectsLinks.GetById(data.LinkId.Value, cancellationToken);
                if (link is not null)
                {
                    try
                    {
                        ObjectHelper helper = new(_Repository);
                        // Only exceptions from resolving the object through the link are turned
                        // into 422. Exceptions from the function itself propagate.
                        obj = await helper.GetObjectWithLinkById(id, link, cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        return Problem(ex.Message, statusCode: 422);
                    }
                }
            }
            if (obj is null)
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            // The function is looked up by name on the object's own function set, and the 404
            // message names both the object and the requested function.
            var function = obj.Functions.GetByName(data.FunctionName);
            if (function is null)
                return Problem(string.Format(Resources.ObjectNoFunction, obj.Name, data.FunctionName), statusCode: 404);
            // No cancellation token is passed, so a canceled request does not stop a function that
            // is already running.
            await function.Execute();
            return NoContent();
        }
        /// <summary>
        /// Конвертирование сообщения верификации в Dto.
        /// </summary>
        /// <param name="from">Исходный объект.</param>
        /// <returns>Конвертированный Dto.</returns>
        private static TechVerificationMessageDto ConvertDto(TechVerificationMessage from)
        {
            // Used as a method group by VerifyTreeItemsRecursive to turn each verification message
            // into its DTO, copying only type, text and description.
            return new TechVerificationMessageDto()
            {
                Type = from.Type,
                Text = from.Text,
                Description = from.Description,
            };
        }
        /// <summary>
        /// Serves the delete path where neither a link nor a parent is given. An object that still
        /// has any upward link is refused, with its name wrapped in &lt;b&gt; tags inside the
        /// message. Otherwise the object is deleted by id and the result fields are copied into the
        /// response.
        /// </summary>
        private async Task<DeleteObjectResponseDto> DeleteStandaloneObject(ITechObject obj, CancellationToken cancellationToken)
        {
            var hasLinks = await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Up, cancellationToken);
            if (hasLinks.Any())
                throw new UnprocessableEntityException(string.Format(Resources.NeedLoodsmanForDelete, "<b>" + obj.Name + "</b>"));
            var result = await _Repository.Objects.Delete(obj.Id, true, cancellationToken);
            return new DeleteObjectResponseDto()
            {
                Object = result.Object,
                WasDelete = result.WasDelete,
                ErrorsMessages = result.ErrorsMessages,
            };
        }

        /// <summary>
        /// Looks at the context's TypeId, not at the route object. It answers false when that type
        /// is absent from the model or when no type with the _COMMON_TECHNOLOGY_TYPE name exists,
        /// and otherwise checks derivation, so subtypes of the technology type count too.
        /// </summary>
        private bool IsObjectTypeTechnology()
        {
            var objectType = _Repository.Model.ObjectsTypes.GetById(_Repository.Context.TypeId);
            if (objectType is null)
                return false;
            var technologyType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
            return technologyType is not null && objectType.IsDerivedFrom(technologyType);
        }

        /// <summary>
        /// The initial object and the link list are optional in the result and map to null when
        /// absent, while the target object is always converted.
        /// </summary>
        private CreateVersionResponseDto ConvertDto(TechObjectCreateVersionResult from) => new()
        {
            InitialObject = from.InitialObject?.ToDto(),
            LinkIds = from.Links?.Select(item => item.Id).ToList(),
            TargetObject = from.TargetObject.ToDto(),
        };

        /// <summary>
        /// Рекурсия для верификации объекта и дочерних компонентов.
        /// </summary>
        /// <param name="links">Список всех связей.</param>
        /// <param name="treeItem">Родительский элемент.</param>
        /// <param name="cancellationToken">Токен отмены. Для отмены асинхронной задачи.</param>
        /// <returns>Результат верификации.</returns>
        private async Task<TechVerificationResultDto?> VerifyTreeItemsRecursive(IReadOnlyList<ITechObjectsLink> links, TechObjectsTreeItemDto treeItem, CancellationToken cancellationToken)
        {
            // The object comes either from the preloaded links, by link id, or from the
            // repository, by source object id. In both cases a miss returns null and drops the
            // whole subtree beneath this item.
            ITechObject? sourceObj;
            if (treeItem.Link is not null)
            {
                var link = links.FirstOrDefault(item => item.Id == treeItem.Link.Id);
                if (link is null)
                    return null;
                sourceObj = link.Object2;
            }
            else
            {
                sourceObj = await _Repository.Objects.GetById(treeItem.SourceObject.Id, cancellationToken);
            }
            if (sourceObj is null)
                return null;
            // The object itself is verified before its children, and its messages are kept even
            // when no child reports anything.
            var messages = await sourceObj.VerifyAsync();
            // Children are grouped by Filter, with groups in order of first appearance. Within a
            // group, links with a positive Order come first in ascending order, while null, zero
            // or negative orders sort last, and ties fall back to link id, or to source id when
            // there is no link. For example, orders 3, 0 and 1 on ids 10, 11 and 12 give 12, 10,
            // 11.
            var treeItems = (treeItem.Items ?? new List<TechObjectsTreeItemDto>())
                .GroupBy(item => item.Filter)
                .SelectMany(group => group.OrderBy(item => item.Link?.Order is not null and > 0 ? item.Link.Order : int.MaxValue).ThenBy(item => item.Link?.Id ?? item.SourceObject.Id)).ToList()
                ?? new List<TechObjectsTreeItemDto>();
            List<TechVerificationResultDto> childResults = new();
            foreach (var item in treeItems)
            {
                // Children are verified one after another, not in parallel, and the recursion goes
                // as deep as the request tree.
                var childResult = await VerifyTreeItemsRecursive(links, item, cancellationToken);
                if (childResult is not null)
                    childResults.Add(childResult);
            }
            // Branches with no messages anywhere inside them are pruned, so the response only
            // contains paths that lead to at least one message.
            if (!messages.Any() && !childResults.Any())
                return null;
            // Link is the caller's DTO passed back unchanged, while SourceObject is freshly mapped
            // from the resolved object.
            TechVerificationResultDto result = new()
            {
                SourceObject = sourceObj.ToDto(),
                Link = treeItem.Link,
                Messages = messages.Select(ConvertDto).ToList(),
                Items = childResults,
            };
            // A non-empty string form of the object replaces the mapped display name, the same
            // rule GetObjectDocuments applies to documents.
            var stringValue = await sourceObj.ToStringAsync();
            if (!string.IsNullOrEmpty(stringValue))
                result.SourceObject.DisplayName = stringValue;
            return result;
        }
    }
}
