using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Core.Scripting;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Loodsman.DataModels;

namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Builds the model from the PLM's metadata: object types with their base types and attributes,
/// attribute types, link types, the links allowed between types with their attributes, states and
/// the states each type takes. An element of the existing model is found by its PLM id
/// (ExternalId), else by its name, and keeps its id and everything the PLM does not know
/// (scripts, markers, decorations, bindings, options, permissions, attribute value kinds);
/// filters, constants, numerators, marker types, global functions and custom data are taken over
/// as they are. Elements the PLM no longer has are left out. Each stage is a step of the action.
/// </summary>
internal class TechModelImporter
{
    private readonly LoodsmanClient _Client;
    private readonly ActionBase _Action;

    public TechModelImporter(LoodsmanClient client, ActionBase action)
    {
        _Client = client;
        _Action = action;
    }

    /// <summary>
    /// Импортирует модель из метаданных PLM.
    /// </summary>
    /// <param name="model">Текущая модель или null, если ее нет.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Новая модель с собранной библиотекой скриптов.</returns>
    public async Task<TechModelDto> ImportModelAsync(ITechModel? model, CancellationToken cancellationToken)
    {
        var source = model?.ToDto() ?? new TechModelDto();
        var result = new TechModelDto
        {
            Version = model?.Version.ToDto() ?? TechVersions.Current.ToDto(),
            Filters = source.Filters,
            Markers = source.Markers,
            Constants = source.Constants,
            Numerators = source.Numerators,
            Functions = source.Functions,
            CustomData = source.CustomData
        };
        // PLM id -> model id, filled as the stages go.
        var typesIds = new Dictionary<int, int>();
        var attributesIds = new Dictionary<int, int>();
        var linksIds = new Dictionary<int, int>();
        var statesIds = new Dictionary<int, int>();
        var typesAttributes = new Dictionary<int, ICollection<GetInfoAboutTypeMode12OutputDto>>();
        var typesLinks = new List<(TechObjectsTypesLinkDto Link, GetAllTypeLinksOutputDto Plm)>();

        await RunStep(Resources.ImportTypes, async () =>
        {
            var abstractIds = Items<GetInfoAboutCurrentBaseInfoMode51OutputDto>(await _Client.Metadata.GetInfoAboutCurrentBaseAsync(51, cancellationToken))
                .Select(item => item.Id).ToHashSet();
            var basesIds = new Dictionary<TechObjectTypeDto, int>();
            var used = new HashSet<TechObjectTypeDto>();
            var nextId = NextId(source.Types.Select(item => item.Id));
            foreach (var plmType in Items<GetInfoAboutCurrentBaseInfoMode1OutputDto>(await _Client.Metadata.GetInfoAboutCurrentBaseAsync(1, cancellationToken)))
            {
                var info = await _Client.MetadataCustom.GetTypeByIdAsync(plmType.Id, cancellationToken);
                // Base types come nearest first.
                var bases = (await _Client.Metadata.GetInfoAboutTypeAsync(plmType.Name, 9, cancellationToken)).OfType<GetInfoAboutTypeMode9OutputDto>();
                var type = Match(source.Types, used, item => item.ExternalId, item => item.Name, plmType.Id, plmType.Name)
                    ?? new TechObjectTypeDto { Id = nextId++, DisplayName = plmType.Name, IsVersioned = true };
                type.ExternalId = plmType.Id;
                type.Name = plmType.Name;
                type.IsDocument = info.IsDocument != 0;
                type.IsAbstract = abstractIds.Contains(plmType.Id);
                basesIds[type] = bases.FirstOrDefault()?.Id ?? 0;
                typesIds[plmType.Id] = type.Id;
                result.Types.Add(type);
            }
            foreach (var type in result.Types)
            {
                type.BaseId = typesIds.GetValueOrDefault(basesIds[type]);
            }
            // A new type takes the key attribute of its nearest base type that names one.
            foreach (var type in result.Types.Where(item => string.IsNullOrEmpty(item.KeyAttributeName)))
            {
                for (var baseType = result.Types.FirstOrDefault(item => item.Id == type.BaseId); baseType != null && string.IsNullOrEmpty(type.KeyAttributeName);
                     baseType = result.Types.FirstOrDefault(item => item.Id == baseType.BaseId && item != baseType))
                {
                    type.KeyAttributeName = baseType.KeyAttributeName;
                }
            }
        });

        await RunStep(Resources.ImportAttributesTypes, async () =>
        {
            // The value types are known from the types' attribute lists; an attribute found on no
            // type keeps its value type, or is a string when new.
            var valueTypes = new Dictionary<int, int>();
            foreach (var type in result.Types)
            {
                var attributes = await _Client.MetadataCustom.GetTypeAttributesByTypeIdAsync(type.ExternalId, cancellationToken);
                typesAttributes[type.ExternalId] = attributes;
                foreach (var attribute in attributes)
                {
                    valueTypes[attribute.Id] = attribute.AttrType;
                }
            }
            var used = new HashSet<TechAttributeTypeDto>();
            var nextId = NextId(source.Attributes.Select(item => item.Id));
            foreach (var plmAttribute in Items<GetInfoAboutCurrentBaseInfoMode21OutputDto>(await _Client.Metadata.GetInfoAboutCurrentBaseAsync(21, cancellationToken)))
            {
                var attribute = Match(source.Attributes, used, item => item.ExternalId, item => item.Name, plmAttribute.Id, plmAttribute.Name);
                // An existing attribute keeps its value type: the model may read a PLM text or blob
                // as a more particular kind.
                if (attribute == null)
                {
                    attribute = new TechAttributeTypeDto { Id = nextId++, DisplayName = plmAttribute.Name, ValueType = ComplexValueType.String };
                    if (valueTypes.TryGetValue(plmAttribute.Id, out var valueType))
                    {
                        attribute.ValueType = ToValueType(valueType);
                    }
                }
                attribute.ExternalId = plmAttribute.Id;
                attribute.Name = plmAttribute.Name;
                attributesIds[plmAttribute.Id] = attribute.Id;
                result.Attributes.Add(attribute);
            }
        });

        await RunStep(Resources.ImportTypesAttributes, () =>
        {
            foreach (var type in result.Types)
            {
                var existing = type.Attributes;
                type.Attributes = typesAttributes[type.ExternalId]
                    .Where(item => attributesIds.ContainsKey(item.Id))
                    .Select(item => attributesIds[item.Id]).Distinct()
                    .Select(id => existing.FirstOrDefault(item => item.AttributeTypeId == id)
                        ?? new TechObjectTypeAttributeDto { AttributeTypeId = id, IsSystem = result.Attributes.First(item => item.Id == id).IsSystem })
                    .ToList();
            }
            return Task.CompletedTask;
        });

        await RunStep(Resources.ImportLinksTypes, async () =>
        {
            var used = new HashSet<TechLinkTypeDto>();
            var nextId = NextId(source.Links.Select(item => item.Id));
            foreach (var plmLink in await _Client.Metadata.GetLinkListExAsync(cancellationToken))
            {
                var link = Match(source.Links, used, item => item.ExternalId, item => item.Name, plmLink.Id, plmLink.Name)
                    ?? new TechLinkTypeDto { Id = nextId++ };
                link.ExternalId = plmLink.Id;
                link.Name = plmLink.Name;
                link.ReverseName = plmLink.InverseName;
                // Direction 1 marks a vertical (parent to child) link type.
                link.Orientation = plmLink.Direction == 1 ? TechLinkOrientation.Vertical : TechLinkOrientation.Horizontal;
                linksIds[plmLink.Id] = link.Id;
                result.Links.Add(link);
            }
        });

        await RunStep(Resources.ImportTypesLinks, async () =>
        {
            // The PLM lists for each type the links it takes part in, also those declared on its
            // base types; each triple of parent, child and link type becomes one Direct entry.
            var plmTypesLinks = new List<GetAllTypeLinksOutputDto>();
            foreach (var type in result.Types)
            {
                plmTypesLinks.AddRange(await _Client.ConfMetadata.GetAllTypeLinksAsync(type.ExternalId, cancellationToken));
            }
            var nextId = NextId(source.TypesLinks.Select(item => item.Id));
            foreach (var plmTypesLink in plmTypesLinks.DistinctBy(item => (item.ParentTypeId, item.ChildTypeId, item.LinkTypeId)))
            {
                if (!typesIds.TryGetValue(plmTypesLink.ParentTypeId, out var typeId1) || !typesIds.TryGetValue(plmTypesLink.ChildTypeId, out var typeId2) ||
                    !linksIds.TryGetValue(plmTypesLink.LinkTypeId, out var linkTypeId))
                {
                    continue;
                }
                var typesLink = source.TypesLinks.FirstOrDefault(item => item.Direction == TechObjectsTypesLinkDirection.Direct &&
                        item.ObjectTypeId1 == typeId1 && item.ObjectTypeId2 == typeId2 && item.LinkTypeId == linkTypeId)
                    ?? new TechObjectsTypesLinkDto { Id = nextId++, ObjectTypeId1 = typeId1, ObjectTypeId2 = typeId2, LinkTypeId = linkTypeId, Direction = TechObjectsTypesLinkDirection.Direct };
                typesLink.IsQuantity = plmTypesLink.IsQuantity != 0;
                typesLink.IsStructural = plmTypesLink.IsStructural != 0;
                typesLink.IsOrdered = plmTypesLink.IsOrdered != 0;
                typesLinks.Add((typesLink, plmTypesLink));
                result.TypesLinks.Add(typesLink);
            }
            // Entries of the other directions (decorations of the reverse view) are kept while the
            // link between the two types still exists.
            result.TypesLinks.AddRange(source.TypesLinks.Where(item => item.Direction != TechObjectsTypesLinkDirection.Direct &&
                typesLinks.Any(link => link.Link.LinkTypeId == item.LinkTypeId &&
                    (link.Link.ObjectTypeId1 == item.ObjectTypeId1 && link.Link.ObjectTypeId2 == item.ObjectTypeId2 ||
                     link.Link.ObjectTypeId1 == item.ObjectTypeId2 && link.Link.ObjectTypeId2 == item.ObjectTypeId1))));
        });

        await RunStep(Resources.ImportTypesLinksAttributes, async () =>
        {
            foreach (var (typesLink, plm) in typesLinks)
            {
                var existing = typesLink.Attributes;
                typesLink.Attributes = (await _Client.MetadataCustom.GetTypesLinkAttributesByIdsAsync(plm.ParentTypeId, plm.ChildTypeId, plm.LinkTypeId, cancellationToken))
                    .Where(item => attributesIds.ContainsKey(item.Id))
                    .Select(item => attributesIds[item.Id]).Distinct()
                    .Select(id => existing.FirstOrDefault(item => item.AttributeTypeId == id)
                        ?? new TechObjectsTypesLinkAttributeDto { AttributeTypeId = id, IsSystem = result.Attributes.First(item => item.Id == id).IsSystem })
                    .ToList();
            }
        });

        await RunStep(Resources.ImportStates, async () =>
        {
            var used = new HashSet<TechStateTypeDto>();
            var nextId = NextId(source.States.Select(item => item.Id));
            foreach (var plmState in Items<GetInfoAboutCurrentBaseInfoMode2OutputDto>(await _Client.Metadata.GetInfoAboutCurrentBaseAsync(2, cancellationToken)))
            {
                var state = Match(source.States, used, item => item.ExternalId, item => item.Name, plmState.Id, plmState.Name)
                    ?? new TechStateTypeDto { Id = nextId++ };
                state.ExternalId = plmState.Id;
                state.Name = plmState.Name;
                statesIds[plmState.Id] = state.Id;
                result.States.Add(state);
            }
        });

        await RunStep(Resources.ImportTypesStates, async () =>
        {
            var nextId = NextId(source.TypesStates.Select(item => item.Id));
            foreach (var type in result.Types)
            {
                foreach (var plmState in (await _Client.Metadata.GetInfoAboutTypeAsync(type.Name, 3, cancellationToken)).OfType<GetInfoAboutTypeMode3OutputDto>())
                {
                    if (!statesIds.TryGetValue(plmState.Id, out var stateId))
                    {
                        continue;
                    }
                    result.TypesStates.Add(source.TypesStates.FirstOrDefault(item => item.ObjectTypeId == type.Id && item.StateTypeId == stateId)
                        ?? new TechObjectTypeStateDto { Id = nextId++, ObjectTypeId = type.Id, StateTypeId = stateId });
                }
            }
        });

        await RunStep(Resources.BuildScripts, () =>
        {
            // The scripts classes are named after the model ids, which the kept elements still
            // have, so the scripts are built again for the new model.
            var buildResult = CsScriptBuilder.Build(result);
            if (buildResult.Errors.Any())
                throw new ScriptCompilationException(buildResult.Errors);
            result.Assembly = buildResult.Assembly;
            return Task.CompletedTask;
        });

        return result;
    }

    /// <summary>
    /// Runs one stage as a step of the action; a failed stage stays in progress for the action to
    /// mark.
    /// </summary>
    private async Task RunStep(string name, Func<Task> stage)
    {
        var step = new ActionStep(name) { State = TechProcessState.Executing };
        _Action.Steps.Add(step);
        await stage();
        step.State = TechProcessState.Completed;
    }

    /// <summary>
    /// The existing element with the PLM id, else the one with the name, among those not matched
    /// yet; null for a new element.
    /// </summary>
    private static T? Match<T>(List<T> existing, HashSet<T> used, Func<T, int> externalId, Func<T, string> name, int plmId, string plmName)
        where T : class
    {
        var result = existing.FirstOrDefault(item => !used.Contains(item) && externalId(item) == plmId)
            ?? existing.FirstOrDefault(item => !used.Contains(item) && name(item) == plmName);
        if (result != null)
            used.Add(result);
        return result;
    }

    private static int NextId(IEnumerable<int> ids) => ids.DefaultIfEmpty(0).Max() + 1;

    /// <summary>
    /// The lists about the database come back as objects of the mode's type.
    /// </summary>
    private static List<T> Items<T>(object data) => ((IEnumerable<object>)data).OfType<T>().ToList();

    /// <summary>
    /// The PLM's value types: 0 string, 1 integer, 2 double, 3 date and time, 5 text, 6 image,
    /// 7 blob; any other is read as a string.
    /// </summary>
    private static ComplexValueType ToValueType(int plmType) => plmType switch
    {
        1 => ComplexValueType.Integer,
        2 => ComplexValueType.Double,
        3 => ComplexValueType.DateTime,
        5 => ComplexValueType.Text,
        6 => ComplexValueType.Image,
        7 => ComplexValueType.Blob,
        _ => ComplexValueType.String
    };
}
