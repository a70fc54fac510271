using System.Globalization;
using Welletec.ComplexValues;
using Welletec.Vertical.Core.DataTransferObjects;
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Множественные операции над объектами и связями. Запросы к серверу по многим объектам и связям
/// выполняются параллельно, не более Globals.BatchSize одновременно.
/// </summary>
internal class TechBatchOperations : ITechBatchOperations
{
    private readonly TechDataRepository _Repository;

    /// <summary>
    /// Constants are filled on first use by the controlled parameters update, not in the
    /// constructor, so a repository opens even when the model has no control operations.
    /// </summary>
    [TechConstant]
    private readonly string _COMMON_PARAMETR_TYPE = string.Empty;
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
    [TechConstant]
    private readonly string _CONTROL_PARAM_CONTROL_OPERATION_TYPE = string.Empty;

    public TechBatchOperations(TechDataRepository repository)
    {
        _Repository = repository;
    }

    #region Потомки

    public Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(int id, bool isRecursive, CancellationToken cancellationToken)
        => GetAllLinkedChildren([id], isRecursive, null, cancellationToken);

    public Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(IEnumerable<int> ids, bool isRecursive, CancellationToken cancellationToken)
        => GetAllLinkedChildren(ids, isRecursive, null, cancellationToken);

    public Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(int id, bool isRecursive, ITechObjectType type, CancellationToken cancellationToken)
        => GetAllLinkedChildren([id], isRecursive, type, cancellationToken);

    /// <summary>
    /// Walks the direct links level by level. Every object is visited once, so a cycle such as
    /// A -> B -> A ends the walk, and the parents themselves are never returned. The walk goes
    /// through children of any type; only the result is narrowed to the type.
    /// </summary>
    public async Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(IEnumerable<int> ids, bool isRecursive, ITechObjectType type, CancellationToken cancellationToken)
    {
        var result = new List<ITechObject>();
        var visited = new HashSet<int>(ids);
        var level = await _Repository.Objects.GetByIds(visited.ToList(), cancellationToken);
        while (level.Count > 0)
        {
            var links = await RunBounded(level, item => _Repository.ObjectsLinks.GetObjectLinks(item, TechObjectsTypesLinkDirection.Direct, cancellationToken), cancellationToken);
            var children = links.SelectMany(item => item).Select(item => item.Object2).Where(item => visited.Add(item.Id)).ToList();
            result.AddRange(type == null ? children : children.Where(item => item.IsInstanceOf(type)));
            level = isRecursive ? children : [];
        }

        return result;
    }

    #endregion

    #region Контролируемые параметры

    /// <summary>
    /// The control operation (Object2 of the parent link) checks the parameters of the operations
    /// that precede it under the same parent, back to the previous control operation. Parameters
    /// found anywhere in those operations are linked to the control operation; links to parameters
    /// no longer found there are removed when the parameter also belongs to another object. In a
    /// prototype technology the links are made and removed through the template manager.
    /// </summary>
    public async Task UpdateControlledParameters(ITechObject technology, TechTemplatedType technologyTemplatedType, ITechObjectsLink parentLink, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var parameterType = _Repository.Model.ObjectsTypes.GetByName(_COMMON_PARAMETR_TYPE)
            ?? throw new TechDataRepositoryException(string.Format(Resources.NotFoundObjectType, _COMMON_PARAMETR_TYPE));
        var control = parentLink.Object2;

        var siblings = SortLinks(await FilterLinksByCurrentConfiguration(parentLink.Object1,
            await _Repository.ObjectsLinks.GetObjectLinks(parentLink.Object1, TechObjectsTypesLinkDirection.Direct, cancellationToken), cancellationToken), null);
        var operationsIds = new List<int>();
        for (var i = siblings.FindIndex(item => item.Id == parentLink.Id) - 1; i >= 0 && !siblings[i].Object2.IsInstanceOf(_CONTROL_PARAM_CONTROL_OPERATION_TYPE); i--)
        {
            operationsIds.Add(siblings[i].Object2.Id);
        }

        var parameters = operationsIds.Count > 0
            ? await GetAllLinkedChildren(operationsIds, true, parameterType, cancellationToken)
            : [];
        var controlLinks = (await _Repository.ObjectsLinks.GetObjectLinks(control, TechObjectsTypesLinkDirection.Direct, cancellationToken))
            .Where(item => item.Object2.IsInstanceOf(parameterType))
            .ToList();

        foreach (var parameter in parameters.Where(item => controlLinks.All(link => link.Object2.Id != item.Id)))
        {
            var linkType = _Repository.Model.ObjectsTypesLinks.Find(control.Type, parameter.Type).FirstOrDefault()?.LinkType
                ?? throw new TechDataRepositoryException(Resources.NotFoundTypeLink);
            var link = technologyTemplatedType == TechTemplatedType.Prototype
                ? (await _Repository.TemplateManager.CreateLink(technology, control, parameter, linkType, null, [], cancellationToken)).Link
                : await control.Links.Create(parameter, linkType, cancellationToken);
            Notify(ServerMessageType.LinkCreated, link.ToDto());
        }

        foreach (var link in controlLinks.Where(item => parameters.All(parameter => parameter.Id != item.Object2.Id)))
        {
            // A parameter that belongs to the control operation alone is its own, not a controlled one.
            var parents = await link.Object2.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Reverse, cancellationToken);
            if (parents.All(item => item.Object1.Id == control.Id))
            {
                continue;
            }

            if (technologyTemplatedType == TechTemplatedType.Prototype)
            {
                await _Repository.TemplateManager.DeleteLink(technology, link, cancellationToken);
            }
            else
            {
                await _Repository.ObjectsLinks.DeleteById(link.Id, cancellationToken);
            }

            Notify(ServerMessageType.LinkDeleted, link.ToDto());
        }
    }

    /// <summary>
    /// Updates the controlled parameters of every control operation among the links' children,
    /// within the technology of the context.
    /// </summary>
    private async Task UpdateControlledParameters(IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var controlLinks = links.Where(item => item.Object2.IsInstanceOf(_CONTROL_PARAM_CONTROL_OPERATION_TYPE)).ToList();
        var technology = controlLinks.Count > 0 ? await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken) : null;
        if (technology == null)
        {
            return;
        }

        var templatedType = technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE)
            ? await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken)
            : TechTemplatedType.NotTemplated;
        foreach (var link in controlLinks)
        {
            await UpdateControlledParameters(technology, templatedType, link, cancellationToken);
        }
    }

    #endregion

    #region Атрибуты

    public Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetLinksAttributesValues(IReadOnlyList<ITechObjectsLink> links, ITechAttributeType attributeType, CancellationToken cancellationToken)
        => GetLinksAttributesValues(links, [attributeType], cancellationToken);

    /// <summary>
    /// Reads the attributes of each link whose link type defines one of the attribute types; the
    /// result holds one attribute a link and type, in the order of the links.
    /// </summary>
    public async Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetLinksAttributesValues(IReadOnlyList<ITechObjectsLink> links, IReadOnlyList<ITechAttributeType> attributeTypes, CancellationToken cancellationToken)
    {
        var typesIds = attributeTypes.Select(item => item.Id).ToHashSet();
        var values = await RunBounded(
            links.Where(link => link.ObjectsTypesLink.Attributes.Any(item => typesIds.Contains(item.AttributeType.Id))),
            async link => (await link.Attributes.GetAll(cancellationToken))
                .Where(item => typesIds.Contains(item.ObjectsTypesLinkAttribute.AttributeType.Id)),
            cancellationToken);
        return values.SelectMany(item => item).ToList();
    }

    public Task<IReadOnlyList<ITechObjectAttribute>> GetObjectsAttributesValues(IReadOnlyList<ITechObject> objects, ITechAttributeType attributeType, CancellationToken cancellationToken)
        => GetObjectsAttributesValues(objects, [attributeType], cancellationToken);

    /// <summary>
    /// Reads, for each object whose type has one of the attribute types, the attributes of those
    /// types; the result follows the order of the objects.
    /// </summary>
    public async Task<IReadOnlyList<ITechObjectAttribute>> GetObjectsAttributesValues(IReadOnlyList<ITechObject> objects, IReadOnlyList<ITechAttributeType> attributeTypes, CancellationToken cancellationToken)
    {
        var names = attributeTypes.Select(item => item.Name).ToHashSet();
        var values = await RunBounded(
            objects.Where(obj => obj.Type.Attributes.Any(item => names.Contains(item.AttributeType.Name))),
            obj => obj.Attributes.GetByNames(names, cancellationToken),
            cancellationToken);
        return values.SelectMany(item => item).ToList();
    }

    /// <summary>
    /// Writes each new value through its attribute; a value given with a location is written
    /// through the business-object call bound to that location.
    /// </summary>
    public async Task UpdateLinksAttributes(IReadOnlyList<UpdateLinkAttributeRequest> attributes, CancellationToken cancellationToken)
    {
        await RunBounded(attributes, async request =>
        {
            if (string.IsNullOrEmpty(request.Location))
            {
                await request.Attribute.SetValue(request.NewValue, cancellationToken);
            }
            else
            {
                await _Repository.LoodsmanClient.EditObject.UpLinkAttrValueForBoAsync(new UpLinkAttrValueForBoInputDto
                {
                    AttrName = request.Attribute.ObjectsTypesLinkAttribute.AttributeType.Name,
                    AttrValue = request.NewValue.ToString() ?? string.Empty,
                    UnitId = string.Empty,
                    LinkId = request.Attribute.Link.Id,
                    DeleteAttr = request.NewValue.IsEmpty,
                    BindingRuleId = 0,
                    LinkType = request.Attribute.ObjectsTypesLinkAttribute.ObjectsTypesLink.LinkType.Name,
                    Location = request.Location
                }, cancellationToken);
            }

            return true;
        }, cancellationToken);

        foreach (var link in attributes.Select(item => item.Attribute.Link).DistinctBy(item => item.Id))
        {
            Notify(ServerMessageType.LinkAttributeSaved, link.ToDto());
        }
    }

    /// <summary>
    /// Writes each new value through its attribute; a value given with a location is written
    /// through the business-object call bound to that location.
    /// </summary>
    public async Task UpdateObjectsAttributes(IReadOnlyList<UpdateObjectAttributeRequest> attributes, CancellationToken cancellationToken)
    {
        await RunBounded(attributes, async request =>
        {
            if (string.IsNullOrEmpty(request.Location))
            {
                await request.Attribute.SetValue(request.NewValue, cancellationToken);
            }
            else
            {
                await _Repository.LoodsmanClient.EditObject.UpAttrValueForBoByIdAsync(new UpAttrValueForBoByIdInputDto
                {
                    AttrName = request.Attribute.ObjectTypeAttribute.AttributeType.Name,
                    AttrValue = request.NewValue.ToString() ?? string.Empty,
                    IdUnit = string.Empty,
                    IdVersion = request.Attribute.Object.Id,
                    Delete = request.NewValue.IsEmpty,
                    BindingRuleId = 0,
                    Location = request.Location
                }, cancellationToken);
            }

            return true;
        }, cancellationToken);

        foreach (var obj in attributes.Select(item => item.Attribute.Object).DistinctBy(item => item.Id))
        {
            Notify(ServerMessageType.ObjectAttributeSaved, obj.ToDto());
        }
    }

    #endregion

    #region Нумерация

    /// <summary>
    /// Writes the numbers that differ from the stored values. Without numerators nothing is
    /// numbered; the controlled parameters of the control operations among the links are updated
    /// instead.
    /// </summary>
    public async Task<List<TechObjectsLinksRenumerateResult>> RenumerateLinks(IReadOnlyList<ITechObjectsLink> links, IReadOnlyList<ITechNumerator> numerators, CancellationToken cancellationToken)
    {
        if (numerators == null || numerators.Count == 0)
        {
            await UpdateControlledParameters(links, cancellationToken);
            return [];
        }

        var data = await CollectRenumeratingData(links, numerators, cancellationToken);
        await UpdateLinksAttributes(data.Where(item => !Equals(item.Attribute.Value, item.NewValue)).ToList(), cancellationToken);
        return data.Select(item => new TechObjectsLinksRenumerateResult
        {
            LinkId = item.Attribute.Link.Id,
            AttributeName = item.Attribute.ObjectsTypesLinkAttribute.AttributeType.Name,
            AttributeValue = item.NewValue
        }).ToList();
    }

    /// <summary>
    /// Without numerators the ones enabled for the root object are used.
    /// </summary>
    public async Task<List<UpdateLinkAttributeRequest>> GetRenumeratingData(ITechObject rootObject, IReadOnlyList<ITechObjectsLink> links, IReadOnlyList<ITechNumerator> numerators, CancellationToken cancellationToken)
    {
        if (numerators == null || numerators.Count == 0)
        {
            numerators = await rootObject.Numerators.GetEnabledNumerators(cancellationToken);
        }

        return await CollectRenumeratingData(links, numerators, cancellationToken);
    }

    /// <summary>
    /// A numerator numbers the links whose parent is of its parent type and whose link type and
    /// child type are named by one of its parameter sets; the number goes to that set's link
    /// attribute. Numbering starts at Start for each parent and grows by Step in the order of the
    /// links.
    /// </summary>
    private async Task<List<UpdateLinkAttributeRequest>> CollectRenumeratingData(IReadOnlyList<ITechObjectsLink> links, IReadOnlyList<ITechNumerator> numerators, CancellationToken cancellationToken)
    {
        var numbers = new List<(ITechObjectsLink Link, ITechAttributeType AttributeType, ComplexValue Value)>();
        foreach (var numerator in numerators.Where(item => item.Parent != null))
        {
            foreach (var group in links.Where(item => item.Object1.IsInstanceOf(numerator.Parent)).GroupBy(item => item.Object1.Id))
            {
                var number = numerator.Start;
                foreach (var link in group)
                {
                    var parameters = numerator.Parameters.FirstOrDefault(item => item.Attribute != null
                        && item.LinkTypes.Any(type => type.Id == link.ObjectsTypesLink.LinkType.Id)
                        && link.Object2.IsInstanceOfAny(item.Children));
                    if (parameters == null)
                    {
                        continue;
                    }

                    numbers.Add((link, parameters.Attribute, await CreateNumber(numerator, parameters.Attribute, link, number)));
                    number += numerator.Step;
                }
            }
        }

        var attributes = await GetLinksAttributesValues(numbers.Select(item => item.Link).DistinctBy(item => item.Id).ToList(),
            numbers.Select(item => item.AttributeType).DistinctBy(item => item.Id).ToList(), cancellationToken);
        return numbers
            .Select(item => (Attribute: attributes.FirstOrDefault(attribute => attribute.Link.Id == item.Link.Id && attribute.ObjectsTypesLinkAttribute.AttributeType.Id == item.AttributeType.Id), item.Value))
            .Where(item => item.Attribute != null)
            .Select(item => new UpdateLinkAttributeRequest { Attribute = item.Attribute, NewValue = item.Value })
            .ToList();
    }

    /// <summary>
    /// The number is padded with zeros to Length. A numerator function with a body makes the text
    /// itself; its arguments are given by their type: the link, the child object, the number or
    /// the padded text.
    /// </summary>
    private async Task<ComplexValue> CreateNumber(ITechNumerator numerator, ITechAttributeType attributeType, ITechObjectsLink link, int number)
    {
        var text = number.ToString(CultureInfo.InvariantCulture).PadLeft(numerator.Length, '0');
        if (!string.IsNullOrEmpty(numerator.Function?.Body))
        {
            var arguments = numerator.Function.Arguments.Select(item => item.TypeName switch
            {
                "ITechObjectsLink" => link,
                "ITechObject" => link.Object2,
                "int" or "Int32" => number,
                "string" or "String" => (object)text,
                _ => null
            }).ToArray();
            text = (await _Repository.Model.ScriptEngine.Invoke(numerator.Function, arguments))?.ToString() ?? text;
        }

        return attributeType.ValueType switch
        {
            ComplexValueType.Integer when int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer) => new IntegerValue { Value = integer },
            ComplexValueType.Double when double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real) => new DoubleValue { Value = real },
            _ => new StringValue { Value = text }
        };
    }

    #endregion

    #region Фильтрация и сортировка

    /// <summary>
    /// Each link is paired with the first filter it matches; links matching none are left out.
    /// </summary>
    public List<TechObjectsFilterLink> FilterLinks(IEnumerable<ITechObjectsLink> links, IEnumerable<string> filters)
    {
        var matchers = filters.Select(item => (Filter: item ?? string.Empty, IsMatch: CreateMatcher(item))).ToList();
        return links
            .Select(link => new TechObjectsFilterLink { Link = link, Filter = matchers.FirstOrDefault(item => item.IsMatch(link)).Filter })
            .Where(item => item.Filter != null)
            .ToList();
    }

    /// <summary>
    /// Orders by link order, links without a positive order last, then by id. A filter of several
    /// ';'-separated parts first groups the links by the part they match, in the order of the parts;
    /// no link is left out.
    /// </summary>
    public List<ITechObjectsLink> SortLinks(IReadOnlyList<ITechObjectsLink> links, string filter)
    {
        var matchers = string.IsNullOrEmpty(filter) ? [] : filter.Split(';').Select(CreateMatcher).ToList();
        return links
            .OrderBy(link => matchers.FindIndex(item => item(link)) is var index && index >= 0 ? index : matchers.Count)
            .ThenBy(link => link.Order > 0 ? 0 : 1)
            .ThenBy(link => link.Order ?? 0)
            .ThenBy(link => link.Id)
            .ToList();
    }

    /// <summary>
    /// A filter "[1,2]" takes children of these types (or derived ones); "5[1,2]" also requires the
    /// link type 5; an empty filter takes every link; any other text names a model filter, an
    /// object type or a link type.
    /// </summary>
    private Func<ITechObjectsLink, bool> CreateMatcher(string filter)
    {
        var parsed = TechObjectsTreeModelItemFilter.Parse(filter ?? string.Empty);
        var types = parsed.TypesIds.Select(_Repository.Model.ObjectsTypes.GetById).Where(item => item != null).ToList();
        switch (parsed.Type)
        {
            case TechObjectsTreeModelItemFilterType.TypesIds:
                return link => link.Object2.IsInstanceOfAny(types);
            case TechObjectsTreeModelItemFilterType.LinkedTypes:
                return link => link.ObjectsTypesLink.LinkType.Id == parsed.LinkId && link.Object2.IsInstanceOfAny(types);
        }

        if (string.IsNullOrEmpty(parsed.Filter))
        {
            return link => true;
        }

        var modelFilter = _Repository.Model.Filters.GetByName(parsed.Filter);
        return modelFilter != null
            ? link => link.Object2.IsInstanceOfAny(modelFilter.ObjectsTypes)
            : link => link.Object2.IsInstanceOf(parsed.Filter) || link.IsInstanceOf(parsed.Filter);
    }

    public async Task<IReadOnlyList<ITechObjectsLink>> FilterLinksByCurrentConfiguration(IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken)
    {
        if (links.Count == 0 || !await _Repository.ObjectsConfigurations.GetUseCurrentConfiguration(cancellationToken))
        {
            return links;
        }

        var kept = await RunBounded(links.GroupBy(item => item.Object1.Id),
            group => FilterLinksByVariants(group.First().Object1, group.ToList(), cancellationToken), cancellationToken);
        var keptIds = kept.SelectMany(item => item).Select(item => item.Id).ToHashSet();
        return links.Where(item => keptIds.Contains(item.Id)).ToList();
    }

    public async Task<IReadOnlyList<ITechObjectsLink>> FilterLinksByCurrentConfiguration(ITechObject sourceObject, IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken)
    {
        if (links.Count == 0 || !await _Repository.ObjectsConfigurations.GetUseCurrentConfiguration(cancellationToken))
        {
            return links;
        }

        return await FilterLinksByVariants(sourceObject, links, cancellationToken);
    }

    /// <summary>
    /// A link outside the change groups of the object stays. A link in a group stays only when it
    /// belongs to the group's variant in effect: the one chosen in the current configuration, else
    /// the basic one; a group with neither keeps its links.
    /// </summary>
    private async Task<IReadOnlyList<ITechObjectsLink>> FilterLinksByVariants(ITechObject sourceObject, IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken)
    {
        var variants = await _Repository.ObjectsConfigurations.GetChangeVariants(sourceObject, cancellationToken);
        return links.Where(link => variants.Where(item => item.LinkId == link.Id).GroupBy(item => item.ChangeGroupId).All(group =>
        {
            var groupVariants = variants.Where(item => item.ChangeGroupId == group.Key).ToList();
            var active = groupVariants.FirstOrDefault(item => item.IsVariantInCurrentConf) ?? groupVariants.FirstOrDefault(item => item.IsBasic);
            return active == null || group.Any(item => item.VariantId == active.VariantId);
        })).ToList();
    }

    /// <summary>
    /// First-level links must share their parent; other links must form a chain in which each
    /// link starts at the child of the one before it.
    /// </summary>
    public bool IsHierarchyValid(IReadOnlyList<ITechObjectsLink> links, bool direct)
    {
        return direct
            ? links.All(item => item.Object1.Id == links[0].Object1.Id)
            : links.Skip(1).Select((item, index) => links[index].Object2.Id == item.Object1.Id).All(item => item);
    }

    #endregion

    #region Вхождения связей

    /// <summary>
    /// Entries of all structural links are read in one request.
    /// </summary>
    public async Task<IReadOnlyList<ITechObjectsLinkEntry>> GetAllLinksEntries(IReadOnlyList<ITechObjectsLink> links, TechObjectsLinkEntryType? entryType, CancellationToken cancellationToken)
    {
        var structural = links.Where(item => item.ObjectsTypesLink.IsStructural).DistinctBy(item => item.Id).ToDictionary(item => item.Id);
        if (structural.Count == 0)
        {
            return [];
        }

        var entries = await _Repository.LoodsmanClient.ObjectInfo.GetLinksEntriesAsync(structural.Keys.ToArray(), cancellationToken);
        return entries
            .Where(item => entryType == null || item.LinkEntryKind == (int)entryType)
            .Select(item => (Link: structural.GetValueOrDefault(item.LinkId) as TechObjectsLink, Entry: item))
            .Where(item => item.Link != null)
            .Select(item => (ITechObjectsLinkEntry)new TechObjectsLinkEntry(new TechObjectsLinkEntryDto
            {
                Id = item.Entry.LinkEntryId,
                Type = (TechObjectsLinkEntryType)item.Entry.LinkEntryKind,
                Key = item.Entry.LinkEntryGuid,
                FamilyKey = item.Entry.FamilyKey,
                CadKey = item.Entry.CadKey ?? string.Empty,
                CadPlacement = item.Entry.CadPlacement ?? string.Empty,
                MinQuantity = item.Entry.MinQuantity,
                MaxQuantity = item.Entry.MaxQuantity
            }, item.Link))
            .ToList();
    }

    /// <summary>
    /// The borrowing link runs from the target object to the child of the source link with the
    /// given link type; an existing one is reused. The entries named by the source paths are
    /// borrowed into it.
    /// </summary>
    public async Task<ITechObjectsLink> CreateEntriesBorrowing(ITechObject targetRootObject, ITechObject targetObject, IReadOnlyList<int> targetGatheringPath,
        ITechObject sourceRootObject, ITechObjectsLink sourceLink, IReadOnlyList<List<int>> sourceGatheringPaths,
        ITechLinkType linkType, CancellationToken cancellationToken)
    {
        var link = (await targetObject.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Direct, cancellationToken))
            .FirstOrDefault(item => item.Object2.Id == sourceLink.Object2.Id && item.ObjectsTypesLink.LinkType.Id == linkType.Id);
        if (link == null)
        {
            link = await targetObject.Links.Create(sourceLink.Object2, linkType, cancellationToken);
            Notify(ServerMessageType.LinkCreated, link.ToDto());
        }

        await BorrowEntries(_Repository, link, sourceLink, sourceGatheringPaths, 1, cancellationToken);
        return link;
    }

    /// <summary>
    /// Copies into the target link the entries of the source link that the paths end with (a path
    /// runs from the source root down to the entry); no path borrows nothing. A borrowed entry keeps
    /// the family of its source entry and its quantities times the factor.
    /// </summary>
    internal static async Task<IReadOnlyList<ITechObjectsLinkEntry>> BorrowEntries(TechDataRepository repository, ITechObjectsLink targetLink, ITechObjectsLink sourceLink,
        IReadOnlyList<List<int>> sourceGatheringPaths, double factor, CancellationToken cancellationToken)
    {
        if (sourceGatheringPaths == null || sourceGatheringPaths.Count == 0 || !targetLink.ObjectsTypesLink.IsStructural)
        {
            return [];
        }

        var selected = (await sourceLink.Entries.GetAll(cancellationToken))
            .Where(entry => sourceGatheringPaths.Any(path => path.Count > 0 && path[^1] == entry.Id))
            .ToList();
        if (selected.Count == 0)
        {
            return [];
        }

        var created = await repository.LoodsmanClient.EditObject.AddLinkEntriesAsync(selected.Select(entry => new AddLinkEntriesInputDto
        {
            LinkId = targetLink.Id,
            CadKey = entry.CadKey,
            CadPlacement = entry.CadPlacement,
            MinQuantity = entry.MinQuantity * factor,
            MaxQuantity = entry.MaxQuantity * factor,
            FamilyKey = (entry.FamilyKey ?? entry.Key)?.ToString() ?? string.Empty
        }).ToList(), cancellationToken);
        return await targetLink.Entries.GetByIds(created.Select(item => item.LinkEntryId).ToList(), cancellationToken);
    }

    #endregion

    /// <summary>
    /// Runs the action for each item, at most Globals.BatchSize at once, and gives the results in
    /// the order of the items.
    /// </summary>
    internal static async Task<TResult[]> RunBounded<TItem, TResult>(IEnumerable<TItem> items, Func<TItem, Task<TResult>> action, CancellationToken cancellationToken)
    {
        using var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);
        return await Task.WhenAll(items.Select(async item =>
        {
            await semaphore.WaitAsync(cancellationToken);
            try
            {
                return await action(item);
            }
            finally
            {
                semaphore.Release();
            }
        }));
    }

    private void Notify(ServerMessageType type, object data)
    {
        var checkoutId = _Repository.Context.CheckoutId;
        _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(checkoutId == 0 ? null : checkoutId, type, data)));
    }
}
