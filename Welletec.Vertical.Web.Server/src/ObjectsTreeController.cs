/*
 * Serves a client's object tree over four POST endpoints: a single item, the direct children of an
 * object, a whole tree, and a tree narrowed to chosen structure items. Each request carries a
 * column list. Every entry has the form "kind:name", where kind 0 is a computed property, kind 1
 * an object attribute and kind 2 a link attribute, and each tree item returns one string per
 * entry. Children are read as dynamic links when the repository context has a positive dynamic
 * rule id, and as stored outgoing links otherwise, then narrowed to the current configuration.
 * When the context type derives from the technology type, the technology's templated type is read,
 * and only the Version type makes the code fetch per-link templated states. CreateObjectsTreeItems
 * turns the links into rows, batching attribute, uses-link and entry reads, and the tree endpoints
 * then hand those rows to TechObjectsTreeBuilder to put them in place.
 */
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataTransferObjects;
using Welletec.Vertical.Web.DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Concurrent;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Контроллер - дерево объектов клиента
    /// </summary>
    [Route("/api/client/objects-tree")]
    [ApiController]
    [Authorize]
    [SwaggerTag("Client objects tree")]
    public class ObjectsTreeController : ControllerBase
    {
        /// <summary>
        /// Used only by BuildObjectTree, to load the presentation model for the current database
        /// and user.
        /// </summary>
        private readonly ProfilesClient _ProfilesClient;
        /// <summary>
        /// Single source of objects, links, the type model, batch reads and the request context;
        /// ObjectId, TypeId and the dynamic rule id are read from its Context on every request.
        /// </summary>
        private readonly ITechDataRepository _Repository;

        /// <summary>
        /// The [TechConstant] fields hold type and link-type names that identify technologies,
        /// operations and uses links. They start as empty strings, and the constructor passes this
        /// instance to the model's constants before any handler reads them.
        /// </summary>
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

        [TechConstant]
        private readonly string _LINK_OPER_LINK_TYPE = string.Empty;

        /// <summary>
        /// Holds a semicolon-separated list of type names. CreateObjectsTreeItems and
        /// CreateObjectTree each split and trim it separately.
        /// </summary>
        [TechConstant]
        private readonly string _LINK_OPER_TYPES = string.Empty;

        [TechConstant]
        private readonly string _TEMPLATE_OPER_LINK_TYPE = string.Empty;

        [TechConstant]
        private readonly string _COMMON_OPERATION_TYPE = string.Empty;

        /// <summary>
        /// Конструктор контроллера дерева объектов клиента
        /// </summary>
        /// <param name="repository">Репозиторий</param>
        /// <param name="profilesClient">Клиент для работы с профилями</param>
        public ObjectsTreeController(
            ITechDataRepository repository,
            ProfilesClient profilesClient)
        {
            _Repository = repository;
            // This must follow the assignment of _Repository because it reads _Repository.Model,
            // and it runs once per controller instance, before any action uses the constant
            // fields.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
            _ProfilesClient = profilesClient;
        }

        /// <summary>
        /// Получение элемента дерева объектов
        /// </summary>
        /// <param name="context">Контекст</param>
        /// <param name="request">Запрос</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        /// <returns>Элемент дерева объектов</returns>
        [HttpPost("get-item")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 400)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<TechObjectsTreeItemDto>> GetItem(
            [FromHeader(Name = "tech-data-context")] TechDataContextDto context,
            [FromBody] TechObjectsTreeItemRequestDto request,
            CancellationToken cancellationToken)
        {
            // An empty column list is rejected with 400 before any repository call; every public
            // endpoint applies the same check.
            if (request.Columns.Count == 0)
            {
                return Problem(Resources.ColumnsListEmpty, statusCode: 400);
            }

            TechObjectsTreeItemDto? result = null;
            // LinkId takes precedence over ObjectId. When neither is set, result stays null and
            // the action answers 200 with a null body.
            if (request.LinkId.HasValue)
            {
                var link = await _Repository.ObjectsLinks.GetById(request.LinkId.Value, cancellationToken);
                if (link == null)
                {
                    return Problem(Resources.NotFoundLinkById, statusCode: 404);
                }

                // In dynamic mode the stored link is swapped for the dynamic link that leaves the
                // same parent with the same link type and child type and whose child has the same
                // name. If no such link exists, link becomes null and the check below returns 404.
                if (_Repository.Context.DynamicModeSettings.RuleId > 0)
                {
                    var dynamicLinks = await _Repository.ObjectsDynamicLinks.GetDynamicLinks(
                        link.Object1,
                        new[] { link.ObjectsTypesLink.LinkType.Name },
                        new[] { link.Object2.Type.Name },
                        TechObjectsTypesLinkDirection.Outgoing,
                        cancellationToken);
                    link = dynamicLinks
                        .FirstOrDefault(item => item.Object2.Name == link.Object2.Name);
                }

                if (link == null)
                {
                    return Problem(Resources.NotFoundLinkById, statusCode: 404);
                }

                // The single link goes through the shared row builder with link entries not
                // required, so no extra per-entry rows are added and the first row belongs to this
                // link.
                result = (await CreateObjectsTreeItems(
                    request.Columns,
                    false,
                    [new TechObjectsFilterLink() { Link = link }],
                    null,
                    cancellationToken))
                    .FirstOrDefault();
            }
            else if (request.ObjectId.HasValue)
            {
                var obj = await _Repository.Objects.GetById(request.ObjectId.Value, cancellationToken);
                if (obj == null)
                {
                    return Problem(Resources.NotFoundObjectById, statusCode: 404);
                }

                // An object requested without a link becomes a root item, so its link-based
                // columns come out empty.
                result = await CreateRootObjectTreeItem(request.Columns, obj, cancellationToken);
            }

            return Ok(result);
        }

        /// <summary>
        /// Получения списка элементов дерева объектов
        /// </summary>
        /// <param name="context">Контекст</param>
        /// <param name="request">Запрос</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        /// <returns>Список элементов дерева объектов</returns>
        [HttpPost("get-child-items")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 400)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<List<TechObjectsTreeItemDto>>> GetChildItems(
            [FromHeader(Name = "tech-data-context")] TechDataContextDto context,
            [FromBody] TechObjectsTreeItemsRequestDto request,
            CancellationToken cancellationToken)
        {
            if (request.Columns.Count == 0)
            {
                return Problem(Resources.ColumnsListEmpty, statusCode: 400);
            }

            var obj = await _Repository.Objects.GetById(request.ParentObjectId, cancellationToken);
            if (obj == null)
            {
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            }

            var technologyType = TechTemplatedType.Undefined;
            ITechObject? technology = null;
            // Unlike the tree endpoints, a technology context whose object cannot be loaded fails
            // this request with 404.
            if (IsObjectTypeTechnology())
            {
                technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (technology == null)
                {
                    return Problem(Resources.NotFoundTechnologyById, statusCode: 404);
                }

                technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            }

            var result = new List<TechObjectsTreeItemDto>();
            // In dynamic mode the children come from the dynamic links of the parent with empty
            // link-type and object-type lists. Otherwise they are the parent's stored outgoing
            // links.
            var childLinks = _Repository.Context.DynamicModeSettings.RuleId > 0
                ? await _Repository.ObjectsDynamicLinks.GetDynamicLinks(
                    obj,
                    new List<string>(),
                    new List<string>(),
                    TechObjectsTypesLinkDirection.Outgoing,
                    cancellationToken)
                : await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Outgoing, cancellationToken);

            // Both sources pass through the same configuration filter before any further
            // narrowing.
            childLinks = await _Repository.BatchOperations.FilterLinksByCurrentConfiguration(
                [.. childLinks],
                cancellationToken);
            var filterLinks = childLinks.Select(item => new TechObjectsFilterLink { Link = item }).ToList();
            // A non-empty Filter is split on ';' and the resulting filter links replace the
            // unfiltered list. Their Filter values are later copied onto the rows and used for
            // grouping in the return statement.
            if (!string.IsNullOrEmpty(request.Filter))
            {
                filterLinks = _Repository.BatchOperations.FilterLinks(
                    childLinks,
                    request.Filter.Split(';'));
            }

            // With no links left, the empty list is returned as 200 and no templated states or
            // rows are computed.
            if (!filterLinks.Any())
            {
                return result;
            }

            Dictionary<int, TechObjectTemplatedStates>? templatedStates = null;
            if (technologyType == TechTemplatedType.Version)
            {
                // Templated states are fetched only for a Version technology, and then only when
                // the parent is the context object itself or when the original object resolved for
                // it is a different object or null. A null result makes "?.Id != obj.Id" true.
                if (_Repository.Context.ObjectId == obj.Id
                    || (await _Repository.TemplateManager.GetOriginalObject(technology, obj, cancellationToken))?.Id != obj.Id)
                {
                    templatedStates = await _Repository.TemplateManager.GetObjectsTemplatedStates(
                        technology,
                        [.. filterLinks.Select(item => item.Link)],
                        cancellationToken);
                }
            }

            // Rows are grouped by Filter, with groups kept in first-appearance order. Inside each
            // group, rows with a positive Order come first in ascending order, and rows with Order
            // 0 or less go last, ordered by link id, or by source object id when there is no link.
            // Example: orders 3, 0 and 1 come out as 1, 3 and then the 0 row.
            return (await CreateObjectsTreeItems(request.Columns, request.IsLinkEntriesRequired, filterLinks, templatedStates, cancellationToken))
                .GroupBy(item => item.Filter)
                .SelectMany(group => group.OrderBy(item => item.Order > 0 ? item.Order : int.MaxValue).ThenBy(item => item.Link?.Id ?? item.SourceObject.Id))
                .ToList();
        }

        /// <summary>
        /// Получения дерева объектов
        /// </summary>
        /// <param name="context">Контекст</param>
        /// <param name="request">Запрос на получение дерева объектов</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        /// <returns>Дерево</returns>
        [HttpPost("get-tree")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 400)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<TechObjectsTreeItemDto>> GetTree(
            [FromHeader(Name = "tech-data-context")] TechDataContextDto context,
            [FromBody] TechObjectsTreeRequestDto request,
            CancellationToken cancellationToken)
        {
            if (request.Columns.Count == 0)
            {
                return Problem(Resources.ColumnsListEmpty, statusCode: 400);
            }

            var rootObj = await _Repository.Objects.GetById(request.RootObjectId, cancellationToken);
            if (rootObj == null)
            {
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            }

            ITechObject? technology = null;
            TechTemplatedType technologyType = TechTemplatedType.Undefined;
            if (IsObjectTypeTechnology())
            {
                // A missing technology object is not an error here: the type stays Undefined, so
                // no templated states are read.
                var technologyInfo = await GetTechnologyInfo(cancellationToken);
                if (technologyInfo.HasValue)
                {
                    technology = technologyInfo.Value.Technology;
                    technologyType = technologyInfo.Value.TechnologyType;
                }
            }

            // Returns the root item together with the flattened links of the whole tree, which the
            // builder produced from the recursive links.
            var treeObjectFullItem = await BuildObjectTree(
                request.Columns,
                rootObj,
                request.PresentationModelName,
                cancellationToken);
            // A root without configured descendants is returned alone, and the templated state and
            // row steps are skipped.
            if (!treeObjectFullItem.Links.Any())
            {
                return treeObjectFullItem.TreeItem;
            }

            Dictionary<int, TechObjectTemplatedStates>? templatedStates = null;
            if (technologyType == TechTemplatedType.Version)
            {
                // This uses the same condition as GetChildItems, applied to the root object. The
                // states cover every link of the tree.
                if (_Repository.Context.ObjectId == rootObj.Id
                    || (await _Repository.TemplateManager.GetOriginalObject(technology, rootObj, cancellationToken))?.Id != rootObj.Id)
                {
                    templatedStates = await _Repository.TemplateManager.GetObjectsTemplatedStates(
                        technology,
                        [.. treeObjectFullItem.Links.Select(item => item.Link)],
                        cancellationToken);
                }
            }

            var result = await CreateObjectsTreeItems(
                request.Columns,
                request.IsLinkEntriesRequired,
                treeObjectFullItem.Links,
                templatedStates,
                cancellationToken);

            // The builder places each computed row into the skeleton made by BuildObjectTree, and
            // the entries flag is passed on so that extra per-entry rows are handled consistently.
            return new TechObjectsTreeBuilder(_Repository).FillTreeFromDataList(
                treeObjectFullItem.TreeItem,
                result,
                request.IsLinkEntriesRequired);
        }

        /// <summary>
        /// Получения дерева объектов на основании элементов структуры
        /// </summary>
        /// <param name="context">Контекст</param>
        /// <param name="request">Запрос на получение дерева объектов</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        /// <returns>Дерево</returns>
        [HttpPost("get-tree-by-structure")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 400)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<TechObjectsTreeItemDto>> GetTreeByStructure(
            [FromHeader(Name = "tech-data-context")] TechDataContextDto context,
            [FromBody] TechObjectsTreeByStructureRequestDto request,
            CancellationToken cancellationToken)
        {
            if (request.Columns.Count == 0)
            {
                return Problem(Resources.ColumnsListEmpty, statusCode: 400);
            }

            var rootObj = await _Repository.Objects.GetById(request.RootObjectId, cancellationToken);
            if (rootObj == null)
            {
                return Problem(Resources.NotFoundObjectById, statusCode: 404);
            }

            ITechObject? technology = null;
            TechTemplatedType technologyType = TechTemplatedType.Undefined;
            if (IsObjectTypeTechnology())
            {
                var technologyInfo = await GetTechnologyInfo(cancellationToken);
                if (technologyInfo.HasValue)
                {
                    technology = technologyInfo.Value.Technology;
                    technologyType = technologyInfo.Value.TechnologyType;
                }
            }

            // The full tree is built first and then cut down to the requested structure, so the
            // recursive link read does not depend on ExpandItems.
            var treeObjectFullItem = await BuildObjectTree(
                request.Columns,
                rootObj,
                request.PresentationModelName,
                cancellationToken);
            if (!treeObjectFullItem.Links.Any())
            {
                return treeObjectFullItem.TreeItem;
            }

            // FilterByStructure returns both a narrowed tree and the links that remain in it.
            // Templated states and rows below are computed only for those links.
            var filteredTree = TechObjectsTreeBuilder.FilterByStructure(
                treeObjectFullItem.TreeItem,
                request.ExpandItems,
                treeObjectFullItem.Links);
            var treeItem = filteredTree.TreeItem;
            var filterLinks = filteredTree.Links;
            Dictionary<int, TechObjectTemplatedStates>? templatedStates = null;
            if (technologyType == TechTemplatedType.Version)
            {
                if (_Repository.Context.ObjectId == rootObj.Id
                    || (await _Repository.TemplateManager.GetOriginalObject(technology, rootObj, cancellationToken))?.Id != rootObj.Id)
                {
                    templatedStates = await _Repository.TemplateManager.GetObjectsTemplatedStates(
                        technology,
                        [.. filterLinks.Select(item => item.Link)],
                        cancellationToken);
                }
            }

            var result = await CreateObjectsTreeItems(
                request.Columns,
                request.IsLinkEntriesRequired,
                filterLinks,
                templatedStates,
                cancellationToken);

            return new TechObjectsTreeBuilder(_Repository).FillTreeFromDataList(
                treeItem,
                result,
                request.IsLinkEntriesRequired);
        }

        /// <summary>
        /// Returns null instead of failing when the context object cannot be loaded. Callers treat
        /// null as "no technology" and keep the Undefined type.
        /// </summary>
        private async Task<(ITechObject Technology, TechTemplatedType TechnologyType)?> GetTechnologyInfo(CancellationToken cancellationToken)
        {
            var technology = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
            if (technology == null)
            {
                return null;
            }

            var technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            return (technology, technologyType);
        }

        /// <summary>
        /// Builds the tree skeleton: a root item with its columns, then every recursive link of the
        /// root filtered by the current configuration, then the builder's arrangement according to
        /// the user's presentation model.
        /// </summary>
        private async Task<TechObjectFullTreeItem> BuildObjectTree(
            List<string> columns,
            ITechObject rootObj,
            string presentationModelName,
            CancellationToken cancellationToken)
        {
            var rootItem = await CreateRootObjectTreeItem(columns, rootObj, cancellationToken);

            // This overload takes the root as well as the link list; a null or empty result ends
            // the build with a root-only item and no links.
            var links = (await _Repository.BatchOperations.FilterLinksByCurrentConfiguration(
                rootObj,
                [.. await rootObj.Links.GetAllRecursive(cancellationToken)],
                cancellationToken))?.ToList();
            if (links == null || !links.Any())
            {
                return new TechObjectFullTreeItem() { TreeItem = rootItem };
            }

            // The database name and user id come from the current HTTP context, so this method
            // only works inside a request.
            var presentationModel = await ProfilesManager.GetPresentationModel(
                presentationModelName,
                HttpContext.GetDatabaseName(),
                _ProfilesClient,
                HttpContext.GetUserId(),
                cancellationToken);

            return new TechObjectsTreeBuilder(_Repository).Build(
                rootObj,
                [.. links],
                presentationModel);
        }

        /// <summary>
        /// Parses "kind:name" entries. A kind other than 0, 1 or 2 becomes "-1" with the name kept,
        /// and an entry that does not split into exactly two parts becomes ("-1", ""). Both produce
        /// an empty column later. Examples: "1:Weight" gives ("1","Weight"), "5:Mass" gives
        /// ("-1","Mass"), and "Name" or "0:a:b" give ("-1",""). Positions are preserved, so the
        /// column indexes match the request.
        /// </summary>
        private static List<KeyValuePair<string, string>> ConvertColumnsToTypeNamePairs(List<string> columns)
        {
            var pairs = columns.Select(item => item.Split(':')).ToList();
            var result = new List<KeyValuePair<string, string>>();
            foreach (var pair in pairs)
            {
                if (pair.Length != 2)
                {
                    result.Add(new KeyValuePair<string, string>("-1", string.Empty));
                    continue;
                }

                var key = new[] { "0", "1", "2" }.Contains(pair[0])
                    ? pair[0]
                    : "-1";
                result.Add(new KeyValuePair<string, string>(key, pair[1]));
            }

            return result;
        }

        /// <summary>
        /// Maps the change variant of a link to a column code: "0" when the link has no variant,
        /// "1" for a non-basic variant and "2" for a basic one.
        /// </summary>
        private static string CalculateGroupChangeVariant(TechObjectVariantInfoDto? variantInfo)
        {
            if (variantInfo == null)
            {
                return "0";
            }

            if (!variantInfo.IsBasic)
            {
                return "1";
            }

            return "2";
        }

        /// <summary>
        /// Computes a display name for each link's child object, with at most Globals.BatchSize
        /// computations running at once. Waiting on the semaphore before starting each task is what
        /// enforces that limit, and each task releases its slot in finally, even on failure.
        /// </summary>
        private static async Task<Dictionary<int, string>> GetObjectsLinksDisplayNames(List<ITechObjectsLink> links, CancellationToken cancellationToken)
        {
            var result = new ConcurrentBag<(int, string)>();
            var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
            var tasks = new List<Task>();
            foreach (var link in links.Distinct())
            {
                await semaphore.WaitAsync(cancellationToken);
                tasks.Add(Task.Run(async () =>
                {
                    try
                    {
                        var displayName = await link.Object2.ToStringAsync();
                        // A null name is not stored here, and those links are handled by the
                        // sequential pass below.
                        if (displayName is not null)
                        {
                            result.Add((link.Id, string.IsNullOrEmpty(displayName) ? link.Object2.Name : displayName));
                        }
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }));
            }

            await Task.WhenAll(tasks);
            // This second pass covers the links that got no entry in the concurrent pass,
            // computing their names one at a time and using the object Name when the text is null
            // or empty.
            foreach (var link in links.Where(item => !result.ToDictionary().ContainsKey(item.Id)))
            {
                var displayName = await link.Object2.ToStringAsync();
                result.Add((link.Id, string.IsNullOrEmpty(displayName) ? link.Object2.Name : displayName));
            }

            return result.ToDictionary();
        }

        /// <summary>
        /// Builds the item for an object without a link. In dynamic mode the item may show another
        /// version of the object while keeping the requested object's display name.
        /// </summary>
        private async Task<TechObjectsTreeItemDto> CreateRootObjectTreeItem(
                List<string> columns,
                ITechObject obj,
                CancellationToken cancellationToken)
        {
            if (columns.Count == 0)
            {
                return new TechObjectsTreeItemDto();
            }

            var sourceObj = obj;
            IReadOnlyList<ITechObjectAttribute> objectsAttributesValues = new List<ITechObjectAttribute>();
            ITechObjectDynamicModeStatus? dynamicStatus = null;
            if (_Repository.Context.DynamicModeSettings.RuleId > 0)
            {
                dynamicStatus = await _Repository.ObjectsDynamicLinks.GetObjectDynamicStatus(
                    obj.Type.Name,
                    obj.Name,
                    cancellationToken);
                // When the object satisfies the dynamic rule but the first version id differs from
                // its own id, that version is loaded and used as the source of the columns.
                if (dynamicStatus.SatisfiesDynamicRule && dynamicStatus.VersionIds.FirstOrDefault() != obj.Id)
                {
                    sourceObj = await _Repository.Objects.GetById(dynamicStatus.VersionIds.FirstOrDefault(), cancellationToken);
                }
            }

            // The source object can be null only after the version lookup above, and the result is
            // then an empty item.
            if (sourceObj == null)
            {
                return new TechObjectsTreeItemDto();
            }

            var columnsTypeValuesPairs = new List<KeyValuePair<string, string>>();
            // Columns are computed only when there is no dynamic status or the rule is satisfied.
            // Otherwise the pair list stays empty and the item gets no columns at all.
            if (dynamicStatus?.SatisfiesDynamicRule ?? true)
            {
                columnsTypeValuesPairs = ConvertColumnsToTypeNamePairs(columns);
                objectsAttributesValues = await GetObjectsAttributesAsync(
                    columnsTypeValuesPairs,
                    [sourceObj],
                    cancellationToken);
            }

            // There is no link, no uses links and no variant, so link-based properties give empty
            // strings, and the null templated state becomes 0 in CreateObjectTree.
            var result = await BuildObjectTreeItem(
                columnsTypeValuesPairs,
                sourceObj,
                null,
                objectsAttributesValues,
                new List<ITechObjectsLinkAttribute>(),
                null,
                new List<ITechObjectsLink>(),
                null,
                cancellationToken);
            if (dynamicStatus != null)
            {
                result.DynamicStatus = dynamicStatus.ToDto();
            }

            // The display name is taken from the requested object, not from a substituted version,
            // and falls back to its Name when the text is empty.
            var displayName = await obj.ToStringAsync();
            result.SourceObject.DisplayName = string.IsNullOrEmpty(displayName) ? obj.Name : displayName;

            return result;
        }

        /// <summary>
        /// Converts filter links into tree rows: one row per link, plus extra rows for additional
        /// default entries when requested. The result is ordered like the input links.
        /// </summary>
        private async Task<List<TechObjectsTreeItemDto>> CreateObjectsTreeItems(
            List<string> columns,
            bool isLinkEntriesRequired,
            IReadOnlyList<TechObjectsFilterLink> links,
            Dictionary<int, TechObjectTemplatedStates>? templatedStates,
            CancellationToken cancellationToken)
        {
            if (columns.Count == 0 || links.Count == 0)
            {
                return [];
            }

            // Change variants are read for each distinct parent of the links.
            var changeGroupsInfo = new List<TechObjectVariantInfoDto>();
            foreach (var parent in links.Select(item => item.Link.Object1).DistinctBy(item => item.Id))
            {
                changeGroupsInfo.AddRange(await _Repository.ObjectsConfigurations.GetChangeVariants(parent, cancellationToken));
            }

            var columnsTypeValuesPairs = ConvertColumnsToTypeNamePairs(columns);
            var objects = new List<ITechObject>();
            // When any link is dynamic, attributes are read only for the dynamic links that
            // satisfy the rule or carry no status. When none satisfy, the attribute lists stay
            // empty, but rows are still built for all links.
            var dynamicLinks = links.Where(link => link.Link is ITechObjectsDynamicLink).ToList();
            var satisfyingDynamicLinks = dynamicLinks.Where(link => ((ITechObjectsDynamicLink)link.Link).DynamicModeStatus?.SatisfiesDynamicRule ?? true).ToList();
            var objectsAttributesValues = new List<ITechObjectAttribute>();
            var linksAttributesValues = new List<ITechObjectsLinkAttribute>();
            if (dynamicLinks.Any())
            {
                if (satisfyingDynamicLinks.Any())
                {
                    foreach (var link in satisfyingDynamicLinks)
                    {
                        // Objects are deduplicated by id so each child's attributes are read once,
                        // even when several links point to it.
                        if (objects.All(item => item.Id != link.Link.Object2.Id))
                        {
                            objects.Add(link.Link.Object2);
                        }
                    }

                    var objectsAttributes = await GetObjectsAttributesAsync(
                        columnsTypeValuesPairs,
                        objects,
                        cancellationToken);
                    objectsAttributesValues = [.. objectsAttributes];

                    var linksAttributes = await GetLinksAttributesAsync(
                        columnsTypeValuesPairs,
                        [.. satisfyingDynamicLinks.Select(item => item.Link)],
                        cancellationToken);
                    linksAttributesValues = [.. linksAttributes];
                }
            }
            else
            {
                // Without dynamic links, every distinct child object and every link takes part in
                // the batched attribute reads.
                foreach (var link in links)
                {
                    if (!objects.Any(item => item.Id == link.Link.Object2.Id))
                    {
                        objects.Add(link.Link.Object2);
                    }
                }

                var objectsAttributes = await GetObjectsAttributesAsync(
                    columnsTypeValuesPairs,
                    objects,
                    cancellationToken);
                objectsAttributesValues = [.. objectsAttributes];

                var linksAttributes = await GetLinksAttributesAsync(
                    columnsTypeValuesPairs,
                    [.. links.Select(item => item.Link)],
                    cancellationToken);
                linksAttributesValues = [.. linksAttributes];
            }

            IReadOnlyList<ITechObjectsLink> usesLinks = [];
            // The operation-like types are the configured list plus the common operation type.
            // Uses links are looked up only for children of those types, and only when the
            // link-oper link type is set.
            var linkOperTypes = _LINK_OPER_TYPES
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .ToList();
            if (!linkOperTypes.Contains(_COMMON_OPERATION_TYPE))
            {
                linkOperTypes.Add(_COMMON_OPERATION_TYPE);
            }

            if (linkOperTypes?.Any() == true)
            {
                var linkOpers = links
                    .Where(item => item.Link.Object2.IsInstanceOfAny(linkOperTypes))
                    .Select(item => item.Link.Object2)
                    .ToList();
                if (linkOpers.Any() && !string.IsNullOrEmpty(_LINK_OPER_LINK_TYPE))
                {
                    // A single batched read collects the outgoing link-oper and template links of
                    // all those children. CreateObjectTree and CreatePropertyColumn then filter it
                    // per object.
                    usesLinks = await _Repository.ObjectsStaticLinks.Find(
                        linkOpers,
                        [_LINK_OPER_LINK_TYPE, _TEMPLATE_OPER_LINK_TYPE],
                        TechObjectsTypesLinkDirection.Outgoing,
                        cancellationToken);
                }
            }

            var result = new List<TechObjectsTreeItemDto>();
            for (int i = 0; i < links.Count; i++)
            {
                var link = links[i];
                // A link without a templated state, or a call without a state dictionary, gets
                // state 0, which is written to the source object as 0.
                TechObjectTemplatedStates templatedState = 0;
                templatedStates?.TryGetValue(link.Link.Id, out templatedState);

                // The variant is matched by link id among the variants collected from every
                // distinct parent.
                var variantInfo = changeGroupsInfo.FirstOrDefault(item => item.LinkId == link.Link.Id);
                var treeItem = await BuildObjectTreeItem(
                    columnsTypeValuesPairs,
                    link.Link.Object2,
                    link.Link,
                    objectsAttributesValues,
                    linksAttributesValues,
                    templatedState,
                    usesLinks,
                    variantInfo, cancellationToken);
                treeItem.Filter = link.Filter;
                // Order comes from the stored link and is the value that GetChildItems sorts on.
                treeItem.Order = link.Link.Order;
                result.Add(treeItem);
            }

            // All entries of all links are read in one batch and then matched to rows by link id.
            var entries = await _Repository.BatchOperations.GetAllLinksEntries(
                [.. links.Select(item => item.Link)], null,
                cancellationToken: cancellationToken);
            if (entries.Any())
            {
                // The snapshot taken by ToList is needed because extra rows are added to result
                // inside this loop, and adding to a list while enumerating it directly would
                // throw.
                foreach (var treeItem in result.Where(item => item.Link != null).ToList())
                {
                    var allLinkEntries = entries.Where(item => item.Link.Id == treeItem.Link!.Id).ToList();
                    treeItem.EntriesIds = allLinkEntries.Select(item => item.Id).ToList();
                    if (isLinkEntriesRequired)
                    {
                        // With entries required, the first default entry becomes the row's entry,
                        // and EntriesIds is narrowed to that single id. Without it, EntriesIds
                        // lists every entry of the link.
                        treeItem.Link!.Entry = allLinkEntries.FirstOrDefault(item => item.Type == TechObjectsLinkEntryType.Default)?.ToDto();
                        if (treeItem.Link!.Entry != null)
                        {
                            treeItem.EntriesIds = [treeItem.Link!.Entry.Id];
                        }

                        // Each further default entry gets a copy of the row with its own link DTO
                        // and entry. Example: link 7 with default entries 11 and 12 gives the
                        // original row with entry 11 and an extra row with entry 12, and the final
                        // ordering puts them next to each other.
                        foreach (var linkEntry in allLinkEntries.Where(item => item.Type == TechObjectsLinkEntryType.Default))
                        {
                            if (linkEntry.Id != treeItem.Link!.Entry?.Id)
                            {
                                var linkDto = new TechObjectsLinkDto
                                {
                                    Id = treeItem.Link!.Id,
                                    ObjectId1 = treeItem.Link!.ObjectId1,
                                    ObjectId2 = treeItem.Link!.ObjectId2,
                                    ObjectsTypesLinkId = treeItem.Link!.ObjectsTypesLinkId,
                                    IsExternal = treeItem.Link!.IsExternal,
                                    Entry = linkEntry.ToDto()
                                };
                                // The columns are copied so that replacing quantity values does
                                // not change the original row.
                                var columnsValues = treeItem.Columns.ToList();
                                if (linkEntry.Link.ObjectsTypesLink.IsQuantity)
                                {
                                    // For quantity link types, every column named "Quantity" shows
                                    // the entry's MaxQuantity instead of the link quantity.
                                    foreach (var index in columnsTypeValuesPairs
                                        .Select((_, index) => index)
                                        .Where(index => columnsTypeValuesPairs[index].Value == "Quantity")
                                        .ToList())
                                    {
                                        columnsValues[index] = linkEntry.MaxQuantity.ToString();
                                    }
                                }

                                var additionalTreeItem = new TechObjectsTreeItemDto()
                                {
                                    SourceObject = treeItem.SourceObject,
                                    Filter = treeItem.Filter,
                                    AssignedTechnologies = treeItem.AssignedTechnologies,
                                    Link = linkDto,
                                    EntriesIds = [linkEntry.Id],
                                    AssignedOperations = treeItem.AssignedOperations,
                                    DynamicStatus = treeItem.DynamicStatus,
                                    Order = treeItem.Order,
                                    Columns = columnsValues,
                                };
                                result.Add(additionalTreeItem);
                            }
                            else if (linkEntry.Link.ObjectsTypesLink.IsQuantity)
                            {
                                // For the entry already attached to the row, quantity columns are
                                // overwritten in place.
                                foreach (var index in columnsTypeValuesPairs
                                    .Select((_, index) => index)
                                    .Where(index => columnsTypeValuesPairs[index].Value == "Quantity")
                                    .ToList())
                                {
                                    treeItem.Columns[index] = linkEntry.MaxQuantity.ToString();
                                }
                            }
                        }
                    }
                }
            }

            // Extra rows share their link id with the original row, so they receive the same
            // display name. A row without a link looks up id -1 and falls back to its object Name.
            var objectLinksNames = await GetObjectsLinksDisplayNames([.. links.Select(item => item.Link)], cancellationToken);
            foreach (var item in result.Where(item => item != null))
            {
                item.SourceObject.DisplayName = objectLinksNames.GetValueOrDefault(item.Link?.Id ?? -1) ?? item.SourceObject.Name;
            }

            // Rows follow the position of their link id in the input list. A row without a link
            // gets index -1 and sorts first, and because OrderBy keeps ties in order, an extra
            // entry row stays after its original.
            return result
                .OrderBy(item => links.Select(link => link.Link.Id).ToList().IndexOf(item.Link?.Id ?? -1))
                .ToList();
        }

        /// <summary>
        /// Reads the values of kind-1 columns for the given objects in one batch. When the request
        /// names no such column, no repository call is made.
        /// </summary>
        private async Task<IReadOnlyList<ITechObjectAttribute>> GetObjectsAttributesAsync(
            List<KeyValuePair<string, string>> columns,
            IReadOnlyList<ITechObject> objects,
            CancellationToken cancellationToken)
        {
            var columnAttrTypesNames = columns
                .Where(item => item.Key == "1")
                .Select(item => item.Value)
                .ToList();
            if (!columnAttrTypesNames.Any())
            {
                return new List<ITechObjectAttribute>();
            }

            // Names not found in the model are dropped, and their columns later resolve to empty
            // strings.
            var attrTypes = _Repository.Model.AttributesTypes
                .Where(attr => columnAttrTypesNames.Contains(attr.Name))
                .ToList();

            return await _Repository.BatchOperations.GetObjectsAttributesValues(
                objects,
                attrTypes,
                cancellationToken);
        }

        /// <summary>
        /// Same as GetObjectsAttributesAsync, but for kind-2 columns read from links.
        /// </summary>
        private async Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetLinksAttributesAsync(
            List<KeyValuePair<string, string>> columns,
            IReadOnlyList<ITechObjectsLink> links,
            CancellationToken cancellationToken)
        {
            var linksAttrTypesNames = columns
                .Where(item => item.Key == "2")
                .Select(item => item.Value)
                .ToList();
            if (!linksAttrTypesNames.Any())
            {
                return new List<ITechObjectsLinkAttribute>();
            }

            var attrTypes = _Repository.Model.AttributesTypes
                .Where(attr => linksAttrTypesNames.Contains(attr.Name))
                .ToList();

            return await _Repository.BatchOperations.GetLinksAttributesValues(
                links,
                attrTypes,
                cancellationToken);
        }

        /// <summary>
        /// Produces one string per column pair, in request order, and then wraps them into the row
        /// DTO with link, state and uses-link data.
        /// </summary>
        private async Task<TechObjectsTreeItemDto> BuildObjectTreeItem(
            List<KeyValuePair<string, string>> columns,
            ITechObject obj,
            ITechObjectsLink? link,
            IReadOnlyList<ITechObjectAttribute> objectsAttributesValues,
            IReadOnlyList<ITechObjectsLinkAttribute> linksAttributesValues,
            TechObjectTemplatedStates? templatedState,
            IReadOnlyList<ITechObjectsLink> usesLinks,
            TechObjectVariantInfoDto? variantInfo,
            CancellationToken cancellationToken)
        {
            // Attribute values are indexed by attribute type name for this object; the link index
            // below stays empty when there is no link.
            var objectAttributesDict = objectsAttributesValues
                .Where(attr => attr.Object.Id == obj.Id)
                .ToDictionary(attr => attr.ObjectTypeAttribute.AttributeType.Name);

            var linkAttributesDict = linksAttributesValues
                .Where(attr => link != null && attr.Link.Id == link.Id)
                .ToDictionary(attr => attr.ObjectsTypesLinkAttribute.AttributeType.Name);

            var objColumns = new List<string>(columns.Count);
            foreach (var (type, value) in columns)
            {
                switch (type)
                {
                    case "0":
                        objColumns.Add(await CreatePropertyColumn(
                            value, link, obj, templatedState, usesLinks, variantInfo, cancellationToken));
                        break;
                    case "1":
                        // A missing attribute and a null value both give an empty string.
                        var objAttributeValue = objectAttributesDict.TryGetValue(
                            value,
                            out var objAttribute)
                            ? objAttribute.Value?.ToString()
                            : null;
                        objColumns.Add(objAttributeValue ?? string.Empty);
                        break;
                    case "2":
                        var linkAttributeValue = linkAttributesDict.TryGetValue(
                            value,
                            out var linkAttribute)
                            ? linkAttribute.Value?.ToString()
                            : null;
                        objColumns.Add(linkAttributeValue ?? string.Empty);
                        break;
                    // Kind "-1" from malformed entries lands here, which keeps the column count
                    // equal to the request's.
                    default:
                        objColumns.Add(string.Empty);
                        break;
                }
            }

            return CreateObjectTree(link, obj, objColumns, templatedState, usesLinks);
        }

        /// <summary>
        /// Computes a kind-0 column by name. Unknown names, and link-based names without a link,
        /// give empty strings.
        /// </summary>
        private async Task<string> CreatePropertyColumn(
            string columnName,
            ITechObjectsLink? link,
            ITechObject obj,
            TechObjectTemplatedStates? templatedState,
            IReadOnlyList<ITechObjectsLink> usesLinks,
            TechObjectVariantInfoDto? variantInfo,
            CancellationToken cancellationToken)
        {
            // AuthorName and CreatedDate each fetch the object info separately. State uses 0 when
            // there is none, TemplatedState gives an empty string for a null state, and
            // GroupChangeVariant uses the "0"/"1"/"2" codes. IsPrototypeBased is "True" only for
            // an operation with a template link to another operation. AssignedTechnologies joins,
            // with commas, the ids of technology objects reached from the link's child through
            // link-oper links.
            return columnName switch
            {
                "AuthorName" => (await obj.GetInfo(cancellationToken))?.CreationAction.AuthorName ?? string.Empty,
                "ObjectType" => obj.Type.Id.ToString(),
                "IsReadOnly" => obj.IsReadOnly.ToString(),
                "CreatedDate" => (await obj.GetInfo(cancellationToken))?.CreationAction.Date.ToString() ?? string.Empty,
                "AccessLevel" => ((int)obj.AccessLevel).ToString(),
                "ObjectId" => obj.Id.ToString(),
                "LinkType" => link?.ObjectsTypesLink?.LinkType?.Id.ToString() ?? string.Empty,
                "Quantity" => link != null && link.ObjectsTypesLink.IsQuantity ? link.Quantity?.ToString()! ?? string.Empty : string.Empty,
                "IsPrototypeBased" => (obj.IsInstanceOf(_COMMON_OPERATION_TYPE) && usesLinks.Any(usesLink =>
                                        usesLink.ObjectsTypesLink.LinkType.Name == _TEMPLATE_OPER_LINK_TYPE
                                        && usesLink.Object1.Id == obj.Id
                                        && usesLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE))).ToString(),
                "Version" => obj.Version,
                "LinkId" => link?.Id.ToString() ?? string.Empty,
                "KeyAttribute" => obj.Name,
                "State" => (obj.State?.Id ?? 0).ToString(),
                "TemplatedState" => templatedState.ToString() ?? string.Empty,
                "AssignedTechnologies" => string.Join(",", usesLinks
                   .Where(usesLink => usesLink.ObjectsTypesLink.LinkType.Name == _LINK_OPER_LINK_TYPE
                                       && usesLink.Object1.Id == link?.Object2.Id
                                       && usesLink.Object2.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                   .Select(usesLink => usesLink.Object2.Id).ToList()),
                "GroupChangeVariant" => CalculateGroupChangeVariant(variantInfo),
                _ => string.Empty
            };
        }

        /// <summary>
        /// Builds the row DTO. DisplayName starts as the object Name, and callers overwrite it
        /// later with the computed display text.
        /// </summary>
        private TechObjectsTreeItemDto CreateObjectTree(
            ITechObjectsLink? objectLink,
            ITechObject obj,
            List<string> columnsResult,
            TechObjectTemplatedStates? templatedState,
            IReadOnlyList<ITechObjectsLink> usesLinks)
        {
            var objDto = obj.ToDto();
            objDto.DisplayName = obj.Name;
            var result = new TechObjectsTreeItemDto()
            {
                SourceObject = objDto,
                Columns = columnsResult,
                Order = 0,
                Link = objectLink?.ToDto()
            };
            // A row always carries a templated state, and null becomes 0.
            if (templatedState.HasValue)
            {
                result.SourceObject.TemplatedState = (int)templatedState.Value;
            }
            else
            {
                result.SourceObject.TemplatedState = 0;
            }

            if (objectLink is ITechObjectsDynamicLink dynamicLink)
            {
                result.DynamicStatus = dynamicLink.DynamicModeStatus.ToDto();
                // A dynamic link shows all its versions, sorted and joined with commas, for
                // example versions 3 and 1 give "1,3". With no versions, the object's own version
                // is kept.
                result.SourceObject.Version = dynamicLink.DynamicModeStatus.Versions.Any() ? string.Join(',', dynamicLink.DynamicModeStatus.Versions.Order()) : obj.Version;
            }

            // Without uses links there is nothing to assign, so both assignment lists keep their
            // defaults.
            if (!usesLinks.Any())
            {
                return result;
            }

            // Only the configured list is used here, without the common operation type that
            // CreateObjectsTreeItems adds. Operations are handled by the separate check below.
            var linkOperTypes = _LINK_OPER_TYPES.Split(";")?.Select(item => item.Trim());
            if (linkOperTypes != null && linkOperTypes.Any() && obj.IsInstanceOfAny(linkOperTypes))
            {
                result.AssignedTechnologies = usesLinks
                    .Where(usesLink =>
                        usesLink.ObjectsTypesLink.LinkType.Name == _LINK_OPER_LINK_TYPE
                        && usesLink.Object1.Id == obj.Id
                        && usesLink.Object2.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                    .Select(usesLink => usesLink.Object2.Id)
                    .ToList();
            }

            if (obj.IsInstanceOf(_COMMON_OPERATION_TYPE))
            {
                result.AssignedOperations = usesLinks
                    .Where(usesLink =>
                        usesLink.ObjectsTypesLink.LinkType.Name == _TEMPLATE_OPER_LINK_TYPE
                        && usesLink.Object1.Id == obj.Id
                        && usesLink.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE))
                    .Select(usesLink => usesLink.Object2.Id)
                    .ToList();
            }

            return result;
        }

        /// <summary>
        /// Returns true when the context type is the technology type or derives from it. An unknown
        /// context type, or a missing technology type, gives false.
        /// </summary>
        private bool IsObjectTypeTechnology()
        {
            var objectType = _Repository.Model.ObjectsTypes.GetById(_Repository.Context.TypeId);
            if (objectType == null)
            {
                return false;
            }

            var technologyType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
            return technologyType != null && objectType.IsDerivedFrom(technologyType);
        }
    }
}
