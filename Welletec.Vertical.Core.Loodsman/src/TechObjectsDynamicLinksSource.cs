/*
 * Builds links between technical objects in dynamic (effectivity) mode. It asks the Loodsman
 * effectivity service which object versions the current rule selects, then turns the returned rows
 * into TechObject and TechObjectsDynamicLink instances resolved against the repository's
 * metamodel. Every request reads the rule id, final product id and quick parameters from
 * Repository.Context.DynamicModeSettings, so a change there affects all later calls. Single-object
 * queries go through CreateLoodsmanRequest and GetDynamicLinkedObjectsAsync, while recursive and
 * path queries fetch the whole dynamic tree with GetDynamicFullTreeAsync and walk it by parent
 * version id. Batch methods fan out per item on Task.Run, with concurrency capped by a
 * SemaphoreSlim sized by Globals.BatchSize.
 */
using Welletec.Extensions;
using Welletec.Vertical.Loodsman;
using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Implements both the base link-source contract and the dynamic one. It keeps no fields of its
/// own: all state comes from Repository, whose Context, Model and LoodsmanClient are read on every
/// call.
/// </summary>
internal class TechObjectsDynamicLinksSource : TechObjectsLinksSourceBase, ITechObjectsDynamicLinksSource
{
    /// <summary>
    /// Конструктор
    /// </summary>
    public TechObjectsDynamicLinksSource(TechDataRepository repository)
        : base(repository)
    {
    }

    #region Переопредление методов интерфейса ITechObjectsLinksSource

    /// <inheritdoc />
    public override async Task<IReadOnlyList<ITechObjectsLink>> GetObjectLinks(ITechObject techObject, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        // Requests links of every link type and of any linked type (both filters null), then drops
        // those whose status does not satisfy the dynamic rule, so base-contract callers see only
        // rule-passing links. A null object yields an empty list.
        return (await GetDynamicLinks(techObject, null, null, direction, cancellationToken))
            .Where(link => link.DynamicModeStatus.SatisfiesDynamicRule)
            .ToList();
    }

    /// <inheritdoc />
    public override async Task<IReadOnlyList<ITechObjectsLink>> GetObjectsLinks(ITechObject object1, ITechObject object2, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        // Matches object2 against rows read from object1, then keeps only rule-passing links.
        return (await GetObjectsDynamicLinks(object1, object2, direction, cancellationToken))
            .Where(link => link.DynamicModeStatus.SatisfiesDynamicRule)
            .ToList();
    }

    /// <inheritdoc />
    public override async Task<IReadOnlyList<ITechObjectsLink>> GetAllRecursive(ITechObject techObject, CancellationToken cancellationToken)
    {
        // An empty list is returned both when the root fails the rule and when nothing in the tree
        // resolves to a loaded version.
        var result = new List<ITechObjectsDynamicLink>();

        //Если в динамике состав не явлеяется динамическим, то возвращаем пустой список
        if ((await Repository.ObjectsDynamicLinks.GetObjectDynamicStatus(
            techObject.Type.Name,
            techObject.Name,
            cancellationToken)).SatisfiesDynamicRule == false)
        {
            return result;
        }

        //Получение списка всех ссылающихся объектов с их LinkId
        var dynamicInfo = await Repository.LoodsmanClient.Effectivity.GetDynamicFullTreeAsync(
            new GetDynamicFullTreeInputDto
            {
                RuleId = Repository.Context.DynamicModeSettings.RuleId,
                VersionId = techObject.Id,
                IsExactStructure = false,
                IncludeRootRow = false,
                OnlyPassedVersions = false,
                FinalProductId = Repository.Context.DynamicModeSettings.FinalProductId,
                ObjectConfigurationOutputMode = (int)GetDynamicLinkedObjectsOutputMode.ObjectInEffectivity,
                //Список вертикальных типов связей, участвующих в выборке и в результате выполнения.Список строк, разделенных запятыми.
                //Заполнить список кодов типов вертикальных ссылок из Объекта-Контекст метамодели, которые участвуют в выборке и в результате выполнения
                LinkTypeNames = Repository.Model.ObjectsTypesLinks
                                .Where(item => item.Direction == TechObjectsTypesLinkDirection.Direct)
                                .Select(item => item.LinkType.Name)
                                .Distinct()
                                .ToList(),
                //Доп. Параметры
                QuickParameterValues = Repository.Context.DynamicModeSettings.Parameters
                                .Select(ConvertRuleParameter)
                                .ToArray()
            }, cancellationToken);

        // Keyed by LinkId so each loaded link can find its tree row; two rows with the same LinkId
        // would make ToDictionary throw.
        var dynamicInfoDict = dynamicInfo.ToDictionary(item => item.LinkId);

        //Получение объекта TechObjectsLink по ID
        var allTechObjectsLinks = await Repository.ObjectsDynamicLinks.GetByIds(
            dynamicInfo.Select(item => item.LinkId).ToList(), cancellationToken);

        //Получение версий ссылочных объектов по ID с типом и статусом
        var objectsLinks = allTechObjectsLinks.ToList();
        // Picks the version each link points to: when the rule passed exactly one version and its
        // id parses, that version, otherwise LinkedVersionId. For example a row with
        // PassedVersionsCount 1 and PassedVersionIds "42" yields 42, while a row with count 2
        // falls back to LinkedVersionId. Links with no tree row map to 0, and zero or negative ids
        // are dropped before the batch load.
        var versionsIds = objectsLinks.Select(link =>
                    dynamicInfoDict.TryGetValue(link.Id, out var dynamicInfoVersion)
                        ? (
                            dynamicInfoVersion.PassedVersionsCount == 1
                                && int.TryParse(dynamicInfoVersion.PassedVersionIds, out var passedVersionId)
                            ? passedVersionId
                            : dynamicInfoVersion.LinkedVersionId
                          )
                        : 0
                    )
                    .Where(id => id > 0)
                    .Distinct()
                    .ToList();
        // Loads all chosen versions in one call; the dictionary lets the loop below skip any link
        // whose version did not come back.
        var objectsVersions = (await Repository.Objects.GetByIds(versionsIds, cancellationToken))
            .ToDictionary(item => item.Id);

        foreach (var linksWithLinkIds in objectsLinks)
        {
            if (dynamicInfoDict.TryGetValue(linksWithLinkIds.Id, out var dynamicInfoVersion))
            {
                // Repeats the version choice made above so the lookup key matches the id that was
                // loaded.
                var versionId = dynamicInfoVersion.PassedVersionsCount == 1
                                && int.TryParse(dynamicInfoVersion.PassedVersionIds, out var passedVersionId)
                                ? passedVersionId
                                : dynamicInfoVersion.LinkedVersionId;

                if (objectsVersions.TryGetValue(versionId, out var objectVersion))
                {
                    // The second end merges tree data with the loaded version (see the tree-row
                    // ConvertDto) and is built with the stored link's id as its second argument.
                    // The link keeps the stored link's Object1 as its first end and the stored
                    // Order.
                    var obj2 = new TechObject(ConvertDto(dynamicInfoVersion, objectVersion), linksWithLinkIds.Id, Repository);
                    var link = CreateDynamicLinkDescription(linksWithLinkIds.Object1, obj2, dynamicInfoVersion, linksWithLinkIds.Order)
                        ?? throw new InvalidOperationException(Resources.NotFoundLinkBetweenObjectAndParentObject);
                    result.Add(link);
                }
            }
        }

        return result;
    }

    #endregion

    #region Методы реализации ITechObjectsDynamicLinksSource

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechObjectsDynamicLink>> GetDynamicLinks(ITechObject techObject, IEnumerable<string>? linkNames, IEnumerable<string>? typeNames, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        // A null object yields an empty list rather than an exception, unlike Any, which throws.
        var links = new List<TechObjectsDynamicLink>();

        if (techObject is null)
        {
            return links;
        }

        // The request depends on the object's type links, the direction and the optional link-name
        // filter; see CreateLoodsmanRequest.
        var request = await CreateLoodsmanRequest(techObject, linkNames, direction);

        var linksObjects = (await Repository.LoodsmanClient.Effectivity.GetDynamicLinkedObjectsAsync(request, cancellationToken)).ToList();

        if (linksObjects == null || linksObjects.Count == 0)
        {
            return [];
        }

        var obj1 = techObject;

        var tasks = new List<Task<TechObjectsDynamicLink>>();

        foreach (var linkedObject in linksObjects)
        {
            // Maps the service's type id to a metamodel type; an unknown type gives null, and id 0
            // is then passed to the type check.
            var objectType = Repository.Model.ObjectsTypes.GetByExternalId(linkedObject.TypeId);

            // A null or empty typeNames list means no type filter. Otherwise a row is kept when
            // its type matches at least one name through IsInstanceOf.
            if (typeNames != null && typeNames.Any())
            {
                if (typeNames.Any(typeName => IsInstanceOf((objectType?.Id ?? 0), typeName)) == false)
                {
                    continue;
                }
            }

            // Same version choice as in GetAllRecursive: a single passed version whose id parses
            // wins, otherwise LinkedVersionId.
            var obj2Id = linkedObject.PassedVersions == 1
                         && int.TryParse(linkedObject.VersionIds, out var passedVersionId)
                         ? passedVersionId
                         : linkedObject.LinkedVersionId;

            //Создает задачи по добавлению результата в список результатов
            tasks.Add(Task.Run(() =>
            {
                // Each description is built on a thread-pool task. The tasks list keeps the
                // service's order, so results follow the order of the linked objects whichever
                // task finishes first; obj1 is shared by all tasks.
                var result = CreateDynamicLinkDescription(
                    obj1,
                    new TechObject(ConvertDto(obj2Id, linkedObject), linkedObject.LinkId, Repository),
                    linkedObject);
                return result;
            }));
        }

        // If any description throws (unknown link type or type pair), WhenAll rethrows and no
        // partial list is returned.
        await Task.WhenAll(tasks);

        return tasks.Select(task => task.Result).ToList();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechObjectsDynamicLink>> GetDynamicLinks(IEnumerable<ITechObject> techObjects, IEnumerable<string>? linkNames, IEnumerable<string>? typeNames, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        var tasks = new List<Task<IReadOnlyList<ITechObjectsDynamicLink>?>>();
        // At most Globals.BatchSize per-object queries run at once. WaitAsync holds the loop
        // before each new task, and the continuation releases a slot when that task ends, whether
        // it succeeded or failed.
        var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);

        foreach (var obj in techObjects)
        {
            await semaphore.WaitAsync();
            tasks.Add(Task.Run(async () => await GetDynamicLinks(obj, linkNames, typeNames, direction, cancellationToken))
                .ContinueWith(t =>
                {
                    semaphore.Release();
                    // Reading t.Result passes a failed query on to WhenAll, so one failing object
                    // makes the whole call fail.
                    return t.Result;
                }));
        }
        await Task.WhenAll(tasks);

        // Flattens the results object by object in input order; a null list counts as empty.
        return tasks
                .SelectMany(task => task.Result ?? new List<ITechObjectsDynamicLink>())
                .ToList();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechObjectsDynamicLink>> GetDynamicLinks(IEnumerable<ITechObjectsLink> staticDirectLinks, CancellationToken cancellationToken)
    {
        var tasks = new List<Task<IReadOnlyList<ITechObjectsDynamicLink>?>>();
        // Same concurrency cap and release-in-continuation pattern as the batch overload above.
        var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);

        foreach (var link in staticDirectLinks)
        {
            await semaphore.WaitAsync();
            // For each static link, re-queries Direct links of its first object, restricted to the
            // link's link-type name and to its second object's type name, then keeps only results
            // whose Id equals the static link's Id. A static link missing from the dynamic view
            // contributes nothing.
            tasks.Add(Task.Run<IReadOnlyList<ITechObjectsDynamicLink>?>(async () =>
            {
                //Если связывающий объект удовлетворяет правилу динамики, используем его версию по правилу
                var object1 = link.Object1;
                // The first object is checked by type name and name; when it passes, the first of
                // the status's version ids is loaded and used in place of the static version, so
                // links are read from the rule-selected version.
                var status = await Repository.ObjectsDynamicLinks.GetObjectDynamicStatus(
                    link.Object1.Type.Name,
                    link.Object1.Name,
                    cancellationToken);
                if (status.SatisfiesDynamicRule)
                {
                    // FirstOrDefault on an empty id list gives 0, which is passed to GetById as
                    // is; a null load keeps the static object.
                    var dynamicObject = await Repository.Objects.GetById(status.VersionIds.FirstOrDefault(), cancellationToken);
                    if (dynamicObject is not null)
                    {
                        object1 = dynamicObject;
                    }
                }

                //Получаем список актуальных связанных объектов с динамическими входными параметрами
                var linkedObjects = await GetDynamicLinks(object1,
                                        new string[] { link.ObjectsTypesLink.LinkType.Name },
                                        new string[] { link.Object2.Type.Name },
                                        TechObjectsTypesLinkDirection.Direct, cancellationToken);

                //Фильтруем по соответствию правилу динамики
                return linkedObjects.Where(item => link.Id == item.Id).ToList();
            }).ContinueWith(t =>
            {
                semaphore.Release();
                return t.Result;
            }));
        }

        await Task.WhenAll(tasks);

        // Restores the order of the input links: each result is ranked by the position of its Id
        // in the static link ids, a list rebuilt for every key. With static ids [7, 3, 9] and
        // results for 9 and 7, the output is 7 then 9.
        return tasks
            .SelectMany(task => task.Result ?? new List<ITechObjectsDynamicLink>())
            .OrderBy(item => staticDirectLinks.Select(e => e.Id).ToList().IndexOf(item.Id))
            .ToList();

    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechObjectsDynamicLink>> GetObjectsDynamicLinks(ITechObject object1, ITechObject object2, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        var links = new List<TechObjectsDynamicLink>();

        // Either object null gives an empty list.
        if (object1 is null || object2 is null)
        {
            return links;
        }

        // Queries all link types from object1 (no name filter) in the given direction; object2 is
        // matched afterwards in code.
        var request = await CreateLoodsmanRequest(object1, null, direction);

        var linksObjects = (await Repository.LoodsmanClient.Effectivity.GetDynamicLinkedObjectsAsync(request, cancellationToken)).ToList();

        var tasks = new List<Task<TechObjectsDynamicLink>>();

        foreach (var linkedObject in linksObjects)
        {
            //Фильтрация по объекту-получателю связи
            var versionIds = ConvertVersionIds(linkedObject.VersionIds);
            // Keeps a row when its MainId equals object2's FamilyId, or when its parsed version id
            // list contains object2.Id. For example VersionIds "12, 15" parses to [12, 15], so an
            // object2 with Id 15 matches even from another family.
            if (linkedObject.MainId != object2.FamilyId && !versionIds.Contains(object2.Id))
            {
                continue;
            }

            //Создает задачи по добавлению результата в список результатов
            tasks.Add(Task.Run(() =>
            {
                // The caller's object2 itself becomes the second end, not a new object built from
                // the row.
                var result = CreateDynamicLinkDescription(object1, object2, linkedObject);
                return result;
            }));
        }

        await Task.WhenAll(tasks);

        return tasks.Select(task => task.Result).ToList();
    }

    /// <inheritdoc />
    public override async Task<IReadOnlyList<ITechObjectsLink>> Find(List<ITechObject> objects, IEnumerable<string> linkNames, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        // Queries every object through the batch overload, with no type filter, and keeps only
        // rule-passing links.
        return (await GetDynamicLinks(objects, linkNames, null, direction, cancellationToken))
            .Where(link => link.DynamicModeStatus.SatisfiesDynamicRule)
            .ToList();
    }

    /// <inheritdoc />
    public override async Task<IReadOnlyList<ITechObjectsLink>> Find(ITechObject techObject, string linkName, string linkedObjectsTypeNameFilter, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        // A null or empty type name turns into an empty filter array, which GetDynamicLinks treats
        // as no type filter.
        var typeFilter = string.IsNullOrEmpty(linkedObjectsTypeNameFilter) ? [] : new string[] { linkedObjectsTypeNameFilter };
        var links = (await GetDynamicLinks(techObject, new string[] { linkName }, typeFilter, direction, cancellationToken))
            .Where(link => link.DynamicModeStatus.SatisfiesDynamicRule)
            .ToList();
        return links;
    }

    /// <inheritdoc />
    public override async Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        // Both overloads wrap their single names into arrays for the filter-list overload; this
        // one sets no type filter.
        return await Any(techObject, new string[] { linkName }, null, direction, cancellationToken);
    }

    /// <inheritdoc />
    public override async Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction, string typeName, CancellationToken cancellationToken)
    {
        return await Any(techObject, new string[] { linkName }, new string[] { typeName }, direction, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<bool> Any(ITechObject techObject, IEnumerable<string>? linkNamesFilter, IEnumerable<string>? typeNamesFilter, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        // Unlike GetDynamicLinks, a null object is rejected with an exception here.
        if (techObject is null)
        {
            throw new ArgumentNullException(nameof(techObject));
        }

        var request = await CreateLoodsmanRequest(techObject, linkNamesFilter, direction);
        var linkedObjects = (await Repository.LoodsmanClient.Effectivity.GetDynamicLinkedObjectsAsync(request, cancellationToken)).ToList();

        // The type filter is ignored when it is null, empty or made only of null or empty names,
        // and then any returned row counts. Otherwise a row counts only if its mapped type matches
        // some name via IsInstanceOf, with unknown types checked as id 0.
        if (typeNamesFilter == null || typeNamesFilter.Any(typeName => !string.IsNullOrEmpty(typeName)) == false)
        {
            return linkedObjects.Any();
        }

        return linkedObjects.Any(obj => typeNamesFilter.Any(typeName => IsInstanceOf(Repository.Model.ObjectsTypes.GetByExternalId(obj.TypeId)?.Id ?? 0, typeName)));
    }

    /// <inheritdoc />
    public async Task<ITechDynamicRulesDescription> GetRules(CancellationToken cancellationToken)
    {
        var result = new TechDataDynamicModeRules();

        var effs = (await Repository.LoodsmanClient.Effectivity.GetEffsAsync(cancellationToken));

        // UseFinalProduct is true as soon as one effectivity reports CanRefEndProduct; a null list
        // leaves it false.
        result.UseFinalProduct = effs != null && effs.Any(item => item.CanRefEndProduct);

        // Each rule is copied as id and name only, in the service's order.
        foreach (var rule in await Repository.LoodsmanClient.Effectivity.GetEffRulesAsync(cancellationToken))
        {
            result.Rules.Add(new TechDataDynamicModeRule
            {
                Id = rule.Id,
                Name = rule.Name
            });
        }
        return result;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechDataDynamicModeRuleParameter>> GetRuleParameters(
        int ruleId, CancellationToken cancellationToken)
    {
        var result = new List<TechDataDynamicModeRuleParameter>();

        var ruleParams = await Repository.LoodsmanClient.Effectivity.GetRuleParamsAsync(ruleId, cancellationToken);

        var ruleComponents = await Repository.LoodsmanClient.Effectivity.GetRuleComponentsAsync(ruleId, cancellationToken);

        // Component parameters are fetched per component concurrently, at most Globals.BatchSize
        // at a time, and the finally block frees the slot even when a call fails. Results go into
        // a ConcurrentBag because several tasks add to it at once, and each entry keeps its
        // component's Position for ordering later.
        var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);

        var tasks = new List<Task>();
        var componentsParams = new ConcurrentBag<(int position, GetRuleComponentParamsOutputDto param)>();

        foreach (var component in ruleComponents)
        {
            await semaphore.WaitAsync(cancellationToken);
            tasks.Add(Task.Run(async () =>
            {
                try
                {
                    var componentParams = await Repository.LoodsmanClient.Effectivity.GetRuleComponentParamsAsync(component.Id, cancellationToken);
                    if (componentParams != null)
                    {
                        foreach (var param in componentParams)
                        {
                            componentsParams.Add((component.Position, param));
                        }
                        return;
                    }
                }
                finally
                {
                    semaphore.Release();
                }
            }));
        }

        await Task.WhenAll(tasks);

        foreach (var param in ruleParams)
        {
            // Only parameters marked for quick change are returned.
            if (param.IsQuickChange == false)
            {
                continue;
            }

            // When several components define a parameter with the same type, name and value type,
            // the one from the component with the lowest Position is used, so the bag's own order
            // does not matter. No match leaves componentParam null.
            var componentParam = componentsParams.OrderBy(item => item.position)
                .Select(item => item.param)
                .FirstOrDefault(item => item.ParamType == param.ParamType
                                        && item.ParamName == param.ParamName
                                        && item.ValueType == param.ValueType);

            //Для атрибута проверяем выбран ли он с состав правила
            var ruleParamId = 0;
            // Attribute parameters are resolved to the metamodel attribute's id by name; an
            // unknown attribute leaves the id 0.
            if (param.ParamType == (int)TechDataDynamicModeRuleParameterType.Attribute)
            {
                ruleParamId = Repository.Model.AttributesTypes.GetByName(param.ParamName)?.Id ?? 0;
            }

            // Effectivity parameters are always returned, with Id 0; attribute parameters only
            // when the attribute exists in the metamodel; parameters of any other type are
            // dropped.
            if (param.ParamType == (int)TechDataDynamicModeRuleParameterType.Effectivity || ruleParamId > 0)
            {
                // A date parameter whose default kind is the current date gets today's local date
                // in the current culture's short format. IsAnyValue is set only when the matched
                // component reports 1; IsHaveValue stays true unless a matched component reports
                // IsNoValue, so a missing match counts as having a value.
                result.Add(new TechDataDynamicModeRuleParameter
                {
                    Id = ruleParamId,
                    Type = (TechDataDynamicModeRuleParameterType)param.ParamType,
                    DefaultValue = param.ValueType == (int)GetEffRuleComponentParamOutputMode.DateTime
                            && param.DefaultValueType == (int)GetEffRuleComponentParamOutputMode.DateTimeCurrent
                            ? DateTime.Now.ToString("d")
                            : param.DefaultValue,
                    IsAnyValue = componentParam?.IsAnyValue == 1,
                    IsHaveValue = componentParam?.IsNoValue != true
                });
            }
        }

        return result;
    }

    /// <inheritdoc />
    public async Task<ITechObjectDynamicModeStatus> GetObjectDynamicStatus(string typeName, string keyAttributeName, CancellationToken cancellationToken)
    {
        var result = new TechObjectDynamicModeStatus();

        // With empty dynamic mode settings no request is made and the newly created status is
        // returned unchanged.
        if (Repository.Context.DynamicModeSettings.IsEmpty)
        {
            return result;
        }

        // Checks the object by key name and type name against the current rule, final product and
        // quick parameters, the latter in the positional array form from RuleParameterToArray.
        var request = new CheckObjectByEffRuleInputDto
        {
            Product = keyAttributeName,
            TypeName = typeName,
            RuleId = Repository.Context.DynamicModeSettings.RuleId,
            QuickParamValues = Repository.Context.DynamicModeSettings
                .Parameters.Select(RuleParameterToArray).ToArray(),
            ContextVersionId = Repository.Context.DynamicModeSettings.FinalProductId
        };

        var objects = await Repository.LoodsmanClient.Effectivity.CheckObjectByEffRuleAsync(request);

        // The found version ids are sent as one comma-joined string to fetch properties, from
        // which version ids and version numbers are copied in matching order.
        if (objects.Any())
        {
            //Получение подробной информации об объекте по идентификатору
            var versionsObjects = await Repository.LoodsmanClient.ObjectInfo.GetPropObjectsAsync(
                string.Join(",", objects.Select(item => item.VersionId.ToString())),
                (int)LoodsmanTranslationNamedParamsObject.AttributesAndLinks,
                cancellationToken);

            //Список ID тартовых объектов по правилу (Массив строк, разделенных запятыми)
            result.VersionIds = versionsObjects.Select(item => item.IdVersion).ToList();
            //Список номеров версии (Массив строк, разделенных запятыми)
            result.Versions = versionsObjects.Select(item => item.Version).ToList();
        }

        // The object satisfies the rule only when exactly one version was found; none, or two and
        // more, both give false.
        result.SatisfiesDynamicRule = result.VersionIds.Count == 1;

        return result;
    }

    /// <inheritdoc />
    public override async Task<IReadOnlyList<ITechObjectsLink>> FindLinksPath(int rootObjectId, ITechObjectsLink link, CancellationToken cancellationToken)
    {

        // Fetches the full tree from the root version, including the root row and reporting
        // current objects. Exact structure mode is requested when no rule is set, that is when
        // RuleId is 0 or less.
        var nodesList = await Repository.LoodsmanClient.Effectivity.GetDynamicFullTreeAsync(
            new GetDynamicFullTreeInputDto
            {
                FinalProductId = Repository.Context.DynamicModeSettings.FinalProductId,
                IncludeRootRow = true,
                IsExactStructure = Repository.Context.DynamicModeSettings.RuleId <= 0,
                LinkTypeNames = Repository.Model.ObjectsTypesLinks
                        .Where(item => item.Direction == TechObjectsTypesLinkDirection.Direct)
                        .Select(item => item.LinkType.Name)
                        .Distinct()
                        .ToList(),
                ObjectConfigurationOutputMode = (int)GetDynamicLinkedObjectsOutputMode.CurrentObject,
                OnlyPassedVersions = false,
                RuleId = Repository.Context.DynamicModeSettings.RuleId,
                VersionId = rootObjectId,
                QuickParameterValues = Repository.Context.DynamicModeSettings.Parameters
                                        .Select(ConvertRuleParameter)
                                        .ToArray()
            });

        if (nodesList?.Any() != true)
        {
            return [];
        }

        var nodes = new List<GetDynamicFullTreeOutputDto>();

        // Starts at the row for the requested link, and only if the rule passed exactly one
        // version for it; otherwise the result is empty.
        var node = nodesList?.FirstOrDefault(item => item.PassedVersionsCount == 1 && item.LinkId == link.Id);

        // Climbs towards the root: each step finds a single-version row whose passed version id
        // equals the current row's ParentVersionId, taking the last match when there are several.
        // Rows are inserted at the front, so the list runs from the root side down to the
        // requested link. The climb stops when no row leads to the current parent.
        while (node is not null)
        {
            nodes.Insert(0, node);
            var nextNode = nodesList!
                .Where(item => item.PassedVersionsCount == 1)
                .LastOrDefault(item => int.TryParse(item.PassedVersionIds, out var passedId) && passedId == node.ParentVersionId);
            node = nextNode;
        }

        if (!nodes.Any())
        {
            return [];
        }
        // Descriptions are built in one batch and sorted back to path order by LinkId; a row whose
        // objects did not load is left out.
        return (await CreateDynamicLinksDescriptions(nodes, cancellationToken) ?? [])
            .OrderBy(item => nodes.Select(e => e.LinkId).ToList().IndexOf(item.Id))
            .ToList();
    }

    /// <inheritdoc />
    public override async Task<IReadOnlyList<IReadOnlyList<ITechObjectsLink>>> FindAllLinksPaths(int objectId1, int objectId2, CancellationToken cancellationToken)
    {
        var result = new List<IReadOnlyList<ITechObjectsLink>>();

        // Same tree request as FindLinksPath, rooted at objectId1.
        var nodesList = await Repository.LoodsmanClient.Effectivity.GetDynamicFullTreeAsync(
            new GetDynamicFullTreeInputDto
            {
                FinalProductId = Repository.Context.DynamicModeSettings.FinalProductId,
                IncludeRootRow = true,
                IsExactStructure = Repository.Context.DynamicModeSettings.RuleId <= 0,
                LinkTypeNames = Repository.Model.ObjectsTypesLinks
                        .Where(item => item.Direction == TechObjectsTypesLinkDirection.Direct)
                        .Select(item => item.LinkType.Name)
                        .Distinct()
                        .ToList(),
                ObjectConfigurationOutputMode = (int)GetDynamicLinkedObjectsOutputMode.CurrentObject,
                OnlyPassedVersions = false,
                RuleId = Repository.Context.DynamicModeSettings.RuleId,
                VersionId = objectId1,
                QuickParameterValues = Repository.Context.DynamicModeSettings.Parameters
                                        .Select(ConvertRuleParameter)
                                        .ToArray()
            });

        /// ID версии объекта - Список связанных объектов по ссылке
        var dict = nodesList?.Where(node => node.PassedVersionsCount == 1)
            .GroupBy(node =>
            {
                // Groups single-version rows by the version they point to, so dict maps a version
                // id to every row linking some parent to it.
                var objId = -1;
                int.TryParse(node.PassedVersionIds, out objId);
                return objId;
            })
            .ToDictionary(group => group.Key, group => group.ToList());

        var paths = new List<List<GetDynamicFullTreeOutputDto>>();
        // When no row reaches objectId2, the result is empty.
        if (!dict!.TryGetValue(objectId2, out var list))
        {
            return result;
        }

        // Every row reaching objectId2 seeds its own path, which grows at the front as parents are
        // found.
        foreach (var item in list)
        {
            paths.Add([item]);
        }

        // paths grows while this loop runs, so forks added below are extended by later iterations
        // too.
        for (var i = 0; i < paths.Count; i++)
        {
            var path = paths[i];

            var node = path.FirstOrDefault();

            while (node != null)
            {
                // Extends the path while the head's parent is neither 0 nor objectId1. When
                // several rows lead to that parent, each extra row gets a copy of the current path
                // with that row in front, and the current path takes the first row.
                if (node.ParentVersionId != 0 && node.ParentVersionId != objectId1)
                {
                    //Если объект сострит ссылку на несколько версий - формируем результаты в виде нескольких ветвей
                    list = dict.GetValueOrDefault(node.ParentVersionId);
                    if (list?.Any() == true)
                    {
                        for (int j = 1; j < list.Count; j++)
                        {
                            var newArray = new GetDynamicFullTreeOutputDto[path.Count];
                            path.CopyTo(newArray, 0);
                            var newPath = new List<GetDynamicFullTreeOutputDto>();
                            newPath.AddRange(newArray);
                            newPath.Insert(0, list[j]);
                            paths.Add(newPath);
                        }

                        path.Insert(0, list[0]);
                        node = path.FirstOrDefault();
                        continue;
                    }

                    // The climb ends when the parent has no rows, or when the head reached parent
                    // 0 or objectId1.
                    break;
                }

                break;
            }
        }

        // Only paths whose head row sits directly under objectId1 survive. Example with objectId1
        // 10 and objectId2 30: dict[30] is [A, parent 20] and dict[20] is [B, parent 10; C, parent
        // 11]. Path [A] forks into [C, A] and becomes [B, A], which stops at 10. [C, A] stops if
        // dict has no rows for 11 and is removed here, leaving [B, A].
        for (int i = paths.Count - 1; i >= 0; i--)
        {
            if (paths[i].FirstOrDefault()?.ParentVersionId != objectId1)
            {
                paths.RemoveAt(i);
            }
        }

        if (!paths.Any())
        {
            return result;
        }

        // Rows of all paths are described in one batch call; a row shared by several paths appears
        // more than once in this list.
        var nodes = new List<GetDynamicFullTreeOutputDto>();
        foreach (var path in paths)
        {
            nodes.AddRange(path);
        }

        var linksDescriptions = await CreateDynamicLinksDescriptions(nodes, cancellationToken) ?? [];
        if (linksDescriptions == null)
        {
            return result;
        }

        // Each path's links are looked up by LinkId in path order, root side first.
        foreach (var path in paths)
        {
            var links = new List<ITechObjectsLink>();

            foreach (var node in path)
            {
                // A node whose link could not be built, because its objects were not loaded, is
                // left out of the path, as in the static source.
                var linkDescription = linksDescriptions.FirstOrDefault(link => link.Id == node.LinkId);
                if (linkDescription != null)
                    links.Add(linkDescription);
            }

            result.Add(links);
        }

        return result;
    }

    /// <inheritdoc />
    public override async Task<IReadOnlyList<TechObjectFindPathResult>> FindObjectsPath(int objectId1, int objectId2, CancellationToken cancellationToken)
    {
        var linksLists = await FindAllLinksPaths(objectId1, objectId2, cancellationToken);

        // Only the first path found is used; no path gives an empty list. Each link becomes one
        // entry for its second object, with Level equal to the link's position in the path,
        // starting at 0.
        var path = linksLists?.FirstOrDefault();

        if (path is null)
        {
            return [];
        }

        return path.Select(item => Convert(item, path.IndexOf(item))).ToList();
    }
    #endregion

    #region Reverse Type Mapping

    /// <summary>
    /// Parses a comma-separated id list, trimming entries and dropping empty or non-numeric ones.
    /// For example "5, x,,7" gives [5, 7]; null or empty input gives an empty array.
    /// </summary>
    private static int[] ConvertVersionIds(string? versionIds)
    {
        var list = new List<int>();

        if (versionIds is not null && versionIds.Any())
        {
            var ids = versionIds.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

            foreach (var id in ids)
            {
                if (int.TryParse(id, out var numId))
                {
                    list.Add(numId);
                }
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Splits version numbers the same way but keeps them as strings; null gives an empty array.
    /// </summary>
    private static string[] ConvertVersions(string? versions)
    {
        return versions?.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries) ?? [];
    }

    /// <summary>
    /// Converts a settings parameter into the request form. Attribute parameters must map to an
    /// attribute known in the metamodel, otherwise TechDataRepositoryException is thrown; other
    /// parameter types are sent with an empty name.
    /// </summary>
    private QuickParameterValueDto ConvertRuleParameter(TechDataDynamicModeParameter parameter)
    {
        var name = string.Empty;

        // Для атрибутов проверяем наличие соответствующего атрибута в метамодели
        if (parameter.Type == TechDataDynamicModeRuleParameterType.Attribute)
        {
            name = Repository.Model.AttributesTypes.GetById(parameter.Id)?.Name;

            if (string.IsNullOrEmpty(name))
            {
                throw new TechDataRepositoryException(Resources.EffectivityParameterNotFound);
            }
        }

        return new QuickParameterValueDto
        {
            Type = (int)parameter.Type,
            Name = name,
            Value = parameter.Value,
            IsAnyValue = parameter.AllowAnyValue
        };
    }

    /// <summary>
    /// Same checks as ConvertRuleParameter, but packs the parameter as a positional array of type,
    /// name, value, and 1 or 0 for AllowAnyValue, the form the effectivity check request takes.
    /// </summary>
    private object RuleParameterToArray(TechDataDynamicModeParameter parameter)
    {
        var name = string.Empty;

        // Для атрибутов проверяем наличие соответствующего атрибута в метамодели
        if (parameter.Type == TechDataDynamicModeRuleParameterType.Attribute)
        {
            name = Repository.Model.AttributesTypes.GetById(parameter.Id)?.Name;

            if (string.IsNullOrEmpty(name))
            {
                throw new TechDataRepositoryException(Resources.EffectivityParameterNotFound);
            }
        }

        return new object[] { (int)parameter.Type, name, parameter.Value, parameter.AllowAnyValue ? 1 : 0 };
    }

    /// <summary>
    /// Builds the second end of a link from a linked-object row: metamodel type and state ids
    /// replace the service's ids, falling back to 0 when unknown, a null version becomes an empty
    /// string, and Location becomes ExternalId. objId is the version chosen by the caller, not
    /// necessarily LinkedVersionId.
    /// </summary>
    private TechObjectDto ConvertDto(int objId, GetDynamicLinkedObjectsOutputDto from)
    {
        var type = Repository.Model.ObjectsTypes.GetByExternalId(from.TypeId);
        var stateType = Repository.Model.StatesTypes.FirstOrDefault(item => item.ExternalId == from.StateId);

        return new TechObjectDto()
        {
            Id = objId,
            DisplayName = from.Product,
            Name = from.Product,
            TypeId = type?.Id ?? 0,
            StateId = stateType?.Id ?? 0,
            AccessLevel = from.AccessLevel,
            CheckoutId = from.LockId,
            Version = from.Versions ?? string.Empty,
            IsReadOnly = GetIsReadOnly(from.LockId, from.AccessLevel),
            FamilyId = from.MainId,
            ExternalId = from.Location
        };
    }

    /// <summary>
    /// Merges a tree row with a loaded version: the row's name, type, passed version numbers and
    /// family id win when present, with MainId 0 counted as absent, while id, state, access, lock,
    /// read-only flag and external id always come from the loaded object.
    /// </summary>
    private TechObjectDto ConvertDto(GetDynamicFullTreeOutputDto from, ITechObject source)
    {
        var type = Repository.Model.ObjectsTypes.GetByExternalId(from.TypeId);

        return new TechObjectDto()
        {
            Id = source.Id,
            DisplayName = from.Product ?? source.DisplayName,
            Name = from.Product ?? source.Name,
            TypeId = type?.Id ?? source.Type.Id,
            StateId = source.State?.Id ?? 0,
            AccessLevel = (int)source.AccessLevel,
            CheckoutId = source.CheckoutId,
            Version = from.PassedVersionNumbers ?? source.Version,
            IsReadOnly = source.IsReadOnly,
            FamilyId = from.MainId != 0 ? from.MainId : source.FamilyId,
            ExternalId = source.ExternalId
        };
    }

    /// <summary>
    /// With no current checkout in the context (0) every object is read-only. Otherwise an object
    /// locked under another checkout, or with access below Edit, is read-only. For example context
    /// checkout 7 and lock 5 gives true; lock 0 or 7 with Edit access gives false.
    /// </summary>
    private bool GetIsReadOnly(int checkoutId, int accessLevel)
    {
        if (Repository.Context.CheckoutId == 0)
        {
            return true;
        }

        if (checkoutId > 0 && Repository.Context.CheckoutId != checkoutId)
        {
            return true; //Объект, предоставленный нам, уже заблокирован кем-то
        }

        if (accessLevel < (int)TechFileAccessLevel.Edit)
        {
            return true; //Объект не предоставлен нам в доступ на модификацию
        }

        return false;
    }

    /// <summary>
    /// Builds the request from the type links the service reports for the object's type. Names with
    /// Direction 0 or more go to the down list and 0 or less to the up list, so a direction of 0
    /// lands in both; a null or empty name filter keeps all names.
    /// </summary>
    private async Task<GetDynamicLinkedObjectsInputDto> CreateLoodsmanRequest(ITechObject techObject, IEnumerable<string>? linkNamesFilter, TechObjectsTypesLinkDirection direction)
    {
        if (techObject is null)
        {
            throw new ArgumentNullException(nameof(techObject));
        }

        var typeLinks = await Repository.LoodsmanClient.MetadataCustom.GetTypeLinksByTypeIdAsync(techObject.Type.ExternalId);

        var searchDownLinks = typeLinks.Where(
            link => link.Direction >= 0
                    && (linkNamesFilter == null || !linkNamesFilter.Any() || linkNamesFilter.Contains(link.Name)))
                .Select(link => link.Name)
                .ToArray();
        var searchUpLinks = typeLinks.Where(
            link => link.Direction <= 0
                    && (linkNamesFilter == null || !linkNamesFilter.Any() || linkNamesFilter.Contains(link.Name)))
                .Select(link => link.Name)
                .ToArray();

        // Backward sends no down link types, Direct sends no up link types, and any other
        // direction value sends both. Path stays empty and no fixed context is set.
        return new GetDynamicLinkedObjectsInputDto
        {
            DynamicTreeObjectConfigurationOutputModes = (int)GetDynamicLinkedObjectsOutputMode.CurrentObject,
            //Путь вертикальных ссылок до root-объекта.
            Path = new List<int>(),
            //Режим точной конфигурации.Устанавливается, если выражение правила не задано.
            IsExactStructure = Repository.Context.DynamicModeSettings.RuleId <= 0,
            //ID выражения правила
            RuleId = Repository.Context.DynamicModeSettings.RuleId,
            //Параметры
            QuickParameterValues = Repository.Context.DynamicModeSettings.Parameters.Select(p => ConvertRuleParameter(p)).ToList(),
            VersionId = techObject.Id,
            FixedContextId = 0,
            FinalProductId = Repository.Context.DynamicModeSettings.FinalProductId,
            //Прямые ссылки
            VerticalDownLinkTypes = direction != TechObjectsTypesLinkDirection.Backward ? searchDownLinks.ToList() : new List<string>(),
            VerticalUpLinkTypes = direction != TechObjectsTypesLinkDirection.Direct ? searchUpLinks.ToList() : new List<string>()
        };
    }

    /// <summary>
    /// Adapter for linked-object rows: passes the row's VersionIds, Versions and LinkOrder to the
    /// core builder and casts the result to the concrete link type.
    /// </summary>
    private TechObjectsDynamicLink? CreateDynamicLinkDescription(ITechObject obj1, ITechObject obj2, GetDynamicLinkedObjectsOutputDto linkedObject)
    {
        if (linkedObject is null)
        {
            throw new ArgumentNullException(nameof(linkedObject));
        }

        var link = (TechObjectsDynamicLink?)CreateDynamicLinkDescription(
                                obj1,
                                obj2,
                                linkedObject.LinkTypeId,
                                linkedObject.LinkDirection,
                                linkedObject.LinkId,
                                linkedObject.LinkOrder,
                                linkedObject.VersionIds,
                                linkedObject.Versions);
        return link;
    }

    /// <summary>
    /// Adapter for tree rows: the order comes from the caller, since tree rows carry none here, and
    /// missing passed versions become empty strings.
    /// </summary>
    private ITechObjectsDynamicLink? CreateDynamicLinkDescription(ITechObject obj1, ITechObject obj2, GetDynamicFullTreeOutputDto linkedObject, int? order)
    {
        if (linkedObject is null)
        {
            throw new ArgumentNullException(nameof(linkedObject));
        }

        return CreateDynamicLinkDescription(
                            obj1,
                            obj2,
                            linkedObject.LinkTypeId,
                            linkedObject.LinkDirection,
                            linkedObject.LinkId,
                            order,
                            linkedObject.PassedVersionIds ?? string.Empty,
                            linkedObject.PassedVersionNumbers ?? string.Empty);
    }

    /// <summary>
    /// Resolves the link type by its external id and then the Direct type pair in the metamodel; a
    /// missing link type or pair throws rather than returning null.
    /// </summary>
    private ITechObjectsDynamicLink? CreateDynamicLinkDescription(ITechObject obj1, ITechObject obj2, int linkTypeExternalId, int linkDirection, int linkId, int? order, string versionIds, string versionNumbers)
    {
        if (obj1 is null)
        {
            throw new ArgumentNullException(nameof(obj1));
        }

        if (obj2 is null)
        {
            throw new ArgumentNullException(nameof(obj2));
        }

        var linkType = Repository.Model.LinksTypes.GetByExternalId(linkTypeExternalId);

        if (linkType is null)
        {
            throw new TechDataRepositoryException(Resources.FailedToGetLink);
        }

        // A non-zero linkDirection swaps the ends: the type pair is looked up as (obj2, obj1) and
        // the link is built with obj2 first. With 0, obj1 stays first.
        var firstIsSource = linkDirection != 0;

        var linkobjectsType = firstIsSource
            ? Repository.Model.ObjectsTypesLinks.Find(obj2.Type, obj1.Type, linkType, TechObjectsTypesLinkDirection.Direct)?.FirstOrDefault()
            : Repository.Model.ObjectsTypesLinks.Find(obj1.Type, obj2.Type, linkType, TechObjectsTypesLinkDirection.Direct)?.FirstOrDefault();

        if (linkobjectsType is null)
        {
            throw new InvalidOperationException(Resources.FailedToGetLink);
        }

        // Version ids become numbers and version numbers stay strings on the link.
        var ids = ConvertVersionIds(versionIds);
        var versions = ConvertVersions(versionNumbers);

        if (firstIsSource)
        {
            return new TechObjectsDynamicLink(linkId, obj2, obj1, linkobjectsType, false, null, order, ids, versions, Repository);
        }

        return new TechObjectsDynamicLink(linkId, obj1, obj2, linkobjectsType, order: order, versionIds: ids, versions: versions, repository: Repository);
    }

    /// <summary>
    /// Turns tree rows into links with two batched lookups: object versions for every parent and
    /// passed version id, then link info for each link's order. A row becomes a link only when its
    /// passed version parses and both its parent and passed objects were loaded; other rows are
    /// skipped without error.
    /// </summary>
    private async Task<List<ITechObjectsLink>?> CreateDynamicLinksDescriptions(List<GetDynamicFullTreeOutputDto> nodes, CancellationToken cancellationToken)
    {
        //Получаем список ID версий связывающих и связанных объектов
        var nodeIdsList = new List<int>();
        nodeIdsList.AddRange(nodes.Where(item => item.ParentVersionId != 0).Select(item => item.ParentVersionId));
        nodeIdsList.AddRange(
            nodes.Select(item =>
                {
                    var numId = -1;
                    int.TryParse(item.PassedVersionIds, out numId);
                    return numId;
                })
            .Where(item => item != -1)
            );

        var result = new List<ITechObjectsLink>();
        var objects = await Repository.Objects.GetByIds(nodeIdsList.Distinct(), cancellationToken);

        // A null object list gives an empty result before any link info is fetched.
        if (objects is null)
        {
            return result;
        }

        var objectsDictionary = objects.ToDictionary(item => item.Id, item => item);

        //Получаем объект TechObjectsLink по ID
        var linksObjects = (await Repository.LoodsmanClient.ObjectInfo.GetInfoAboutLinksByIdsAsync(
            nodes.Select(item => item.LinkId), (int)LoodsmanTranslationNamedParamsLink.AttributesAndVersions, cancellationToken))
            .OfType<GetInfoAboutLinkMode2OutputDto>()
            .ToDictionary(item => item.LinkId);


        // Link info is keyed by LinkId; a row with no matching info gets a null order.
        foreach (var item in nodes)
        {
            //Для оптимизации была перенесена часть логики из CreateDynamicLinkDescription
            if (int.TryParse(item.PassedVersionIds, out var objId1)
                && objectsDictionary.TryGetValue(item.ParentVersionId, out var value1)
                && objectsDictionary.TryGetValue(objId1, out var value2))
            {
                var link = CreateDynamicLinkDescription(
                    value1,
                    value2,
                    item,
                    linksObjects.GetValueOrDefault(item.LinkId)?.LinkOrder);

                if (link is null)
                {
                    throw new InvalidOperationException(Resources.NotFoundLinkBetweenObjectAndParentObject);
                }

                result.Add(link);
            }
        }

        return result;
    }

    /// <summary>
    /// Level is supplied by the caller; the entry names the link's second object and its link type.
    /// </summary>
    private TechObjectFindPathResult Convert(ITechObjectsLink from, int level)
    {
        return new TechObjectFindPathResult()
        {
            ObjectId = from.Object2.Id,
            LinkTypeName = from.ObjectsTypesLink.LinkType.Name,
            Level = level
        };
    }
    #endregion

    #region Методы явной реализации ITechObjectsDynamicLinksSource
    /// <summary>
    /// The explicit interface members forward to the public methods; the string-array Any maps onto
    /// the IEnumerable overload.
    /// </summary>
    async Task<IReadOnlyList<ITechObjectsDynamicLink>> ITechObjectsDynamicLinksSource.GetDynamicLinks(ITechObject techObject, IEnumerable<string>? linkNames, IEnumerable<string>? typeNames, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        return await GetDynamicLinks(techObject, linkNames, typeNames, direction, cancellationToken);
    }

    async Task<IReadOnlyList<ITechObjectsDynamicLink>> ITechObjectsDynamicLinksSource.GetDynamicLinks(IEnumerable<ITechObject> techObjects, IEnumerable<string>? linkNames, IEnumerable<string>? typeNames, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        return await GetDynamicLinks(techObjects, linkNames, typeNames, direction, cancellationToken);
    }

    Task<IReadOnlyList<ITechObjectsDynamicLink>> ITechObjectsDynamicLinksSource.GetDynamicLinks(IEnumerable<ITechObjectsLink> staticLinks, CancellationToken cancellationToken)
    {
        return GetDynamicLinks(staticLinks, cancellationToken);
    }

    async Task<IReadOnlyList<ITechObjectsDynamicLink>> ITechObjectsDynamicLinksSource.GetObjectsDynamicLinks(ITechObject object1, ITechObject object2, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        return await GetObjectsDynamicLinks(object1, object2, direction, cancellationToken);
    }

    async Task<bool> ITechObjectsDynamicLinksSource.Any(ITechObject techObject, string[] linkNameFilter, string[] typeNameFilter, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        return await Any(techObject, linkNameFilter, typeNameFilter, direction, cancellationToken);
    }

    async Task<ITechDynamicRulesDescription> ITechObjectsDynamicLinksSource.GetRules(CancellationToken cancellationToken)
    {
        return await GetRules(cancellationToken);
    }

    async Task<IReadOnlyList<ITechDataDynamicModeRuleParameter>> ITechObjectsDynamicLinksSource.GetRuleParameters(int ruleId, CancellationToken cancellationToken)
    {
        return await GetRuleParameters(ruleId, cancellationToken);
    }

    async Task<ITechObjectDynamicModeStatus> ITechObjectsDynamicLinksSource.GetObjectDynamicStatus(string typeName, string keyAttributeName, CancellationToken cancellationToken)
    {
        return await GetObjectDynamicStatus(typeName, keyAttributeName, cancellationToken);
    }
    #endregion
}
