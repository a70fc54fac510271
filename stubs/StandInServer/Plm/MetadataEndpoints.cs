// Stand-in for the PLM server's web API: the areas Metadata, MetaDataCustom, ConfMetadata and Internal (groups made inside), answered from the store's metadata and data.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Loodsman.DataModels;

namespace StandInServer.Plm;

public static class MetadataEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        RouteGroupBuilder metadata = api.MapGroup("/Metadata");
        metadata.MapGet("/get-link-list-ex", (PlmStore store) => Read(store, () => store.LinkTypes.OrderBy(item => item.Id)
            .Select(item => new GetLinkListExOutputDto { Id = item.Id, Name = item.Name, InverseName = item.InverseName ?? string.Empty, Direction = item.IsVertical ? 1 : 0 })
            .ToList()));
        metadata.MapGet("/get-info-about-current-base", (PlmStore store, [FromQuery] string mode) => Read(store, () => InfoAboutCurrentBase(store, Int(mode, nameof(mode)))));
        metadata.MapGet("/get-info-about-type", (PlmStore store, [FromQuery] string typeName, [FromQuery] string mode) =>
            Read(store, () => InfoAboutType(store, store.TypeByName(Required(typeName, nameof(typeName))), Int(mode, nameof(mode)))));
        metadata.MapGet("/get-user-list", (PlmStore store) => Read(store, () => store.Users.OrderBy(item => item.Id)
            .Select(item => new GetUserListOutputDto { Id = item.Id, Name = item.Name, SsoGuid = item.SsoGuid == Guid.Empty ? null : item.SsoGuid.ToString() })
            .ToList()));
        metadata.MapGet("/get-link-attr-for-types-2-mode-3", (PlmStore store, [FromQuery] string parentType, [FromQuery] string childType, [FromQuery] string linkType) =>
            Read(store, () => LinkAttributeAccess(store, parentType, childType, linkType)));

        RouteGroupBuilder custom = api.MapGroup("/MetaDataCustom");
        custom.MapGet("/types/{typeId:int}", (PlmStore store, int typeId) => Read(store, () => TypeDto(store.TypeById(typeId))));
        custom.MapGet("/types/{typeId:int}/attributes", (PlmStore store, int typeId) => Read(store, () => TypeAttributes(store, store.TypeById(typeId))));
        custom.MapGet("/types/{typeId:int}/links", (PlmStore store, int typeId) => Read(store, () => TypeLinkTypes(store, store.TypeById(typeId))));
        custom.MapGet("/types-links-by-id/{ids}/attributes", (PlmStore store, string ids) => Read(store, () => TypeLinkAttributes(store, ids)));

        api.MapGroup("/ConfMetadata").MapGet("/get-all-type-links", (PlmStore store, [FromQuery] string typeId) =>
            Read(store, () => AllTypeLinks(store, store.TypeById(Int(typeId, nameof(typeId))))));

        api.MapGroup("/Internal").MapGet("/objects/key-attribute-counter", (PlmStore store, [FromQuery] string[] typeNames, [FromQuery] string keyAttrMask, [FromQuery] string orderAsc) =>
            Read(store, () => KeyAttributeCounter(store, typeNames, keyAttrMask)));
    }

    private static IResult Read<T>(PlmStore store, Func<T> read)
    {
        lock (store.Sync)
        {
            return Results.Json(read());
        }
    }

    private static string Required(string value, string name) =>
        string.IsNullOrEmpty(value) ? throw PlmStore.BadRequest($"Не задан параметр {name}") : value;

    private static int Int(string value, string name) =>
        int.TryParse(Required(value, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result)
            ? result
            : throw new StandInException(400, $"Параметр {name} должен быть целым числом", $"Параметр {name}: '{value}' не целое число");

    private static GetTypeListOutputDto TypeDto(TypeRecord type) => new() { Id = type.Id, Name = type.Name, IsDocument = type.IsDocument ? 1 : 0 };

    /// <summary>
    /// The lists about the database: 1 the object types, 2 the states, 21 the attributes, 51 the abstract (base-only) types.
    /// </summary>
    private static List<object> InfoAboutCurrentBase(PlmStore store, int mode) => mode switch
    {
        1 => store.Types.OrderBy(item => item.Id).Select(item => (object)new GetInfoAboutCurrentBaseInfoMode1OutputDto { Id = item.Id, Name = item.Name }).ToList(),
        2 => store.States.OrderBy(item => item.Id).Select(item => (object)new GetInfoAboutCurrentBaseInfoMode2OutputDto { Id = item.Id, Name = item.Name }).ToList(),
        21 => store.Attributes.OrderBy(item => item.Id).Select(item => (object)new GetInfoAboutCurrentBaseInfoMode21OutputDto { Id = item.Id, Name = item.Name }).ToList(),
        51 => store.Types.Where(item => item.IsAbstract).OrderBy(item => item.Id)
            .Select(item => (object)new GetInfoAboutCurrentBaseInfoMode51OutputDto { Id = item.Id, Name = item.Name }).ToList(),
        _ => throw PlmStore.BadRequest($"Режим {mode} не поддерживается")
    };

    /// <summary>
    /// The lists about a type: 3 its states (the default one marked), 9 its base types (nearest first), 11 its link types,
    /// 12 its attributes, 13 the access to its attributes in each of its states.
    /// </summary>
    private static List<object> InfoAboutType(PlmStore store, TypeRecord type, int mode)
    {
        switch (mode)
        {
            case 3:
                int defaultState = store.DefaultStateOf(type.Id);
                return store.StatesOfType(type.Id)
                    .Select(item => (object)new GetInfoAboutTypeMode3OutputDto { Id = item.Id, Name = item.Name, IsDefault = item.Id == defaultState ? 1 : 0 }).ToList();
            case 9:
                return store.TypeAndBases(type.Id).Skip(1).Select(item => (object)new GetInfoAboutTypeMode9OutputDto { Id = item.Id, Name = item.Name }).ToList();
            case 11:
                return TypeLinkTypes(store, type).Cast<object>().ToList();
            case 12:
                return TypeAttributes(store, type).Cast<object>().ToList();
            case 13:
                List<StateRecord> states = store.StatesOfType(type.Id);
                return store.AttributesOfType(type.Id)
                    .SelectMany(attribute => states.Select(state => (object)new GetInfoAboutTypeMode13OutputDto
                    {
                        Id = attribute.Id,
                        Name = attribute.Name,
                        StateId = state.Id,
                        AccessLevelByRole = Access(attribute, state)
                    }))
                    .ToList();
            default:
                throw PlmStore.BadRequest($"Режим {mode} не поддерживается");
        }
    }

    /// <summary>
    /// System attributes are read-only; the others as the state allows.
    /// </summary>
    private static int Access(AttributeRecord attribute, StateRecord state) => attribute.IsSystem ? 1 : state.AttributeAccess;

    private static List<GetInfoAboutTypeMode12OutputDto> TypeAttributes(PlmStore store, TypeRecord type) =>
        store.AttributesOfType(type.Id).Select(item => new GetInfoAboutTypeMode12OutputDto { Id = item.Id, Name = item.Name, AttrType = item.Type }).ToList();

    /// <summary>
    /// The link types the type takes part in: 1 down (it is the parent), -1 up (it is the child), 0 both ways or a horizontal link.
    /// </summary>
    private static List<GetInfoAboutTypeMode11OutputDto> TypeLinkTypes(PlmStore store, TypeRecord type)
    {
        var ids = store.TypeAndBases(type.Id).Select(item => item.Id).ToList();
        var result = new List<GetInfoAboutTypeMode11OutputDto>();
        foreach (LinkTypeRecord linkType in store.LinkTypes.OrderBy(item => item.Id))
        {
            bool down = store.TypeLinks.Any(item => item.LinkTypeId == linkType.Id && ids.Contains(item.ParentTypeId));
            bool up = store.TypeLinks.Any(item => item.LinkTypeId == linkType.Id && ids.Contains(item.ChildTypeId));
            if (down || up)
            {
                int direction = !linkType.IsVertical || (down && up) ? 0 : down ? 1 : -1;
                result.Add(new GetInfoAboutTypeMode11OutputDto { Id = linkType.Id, Name = linkType.Name, Direction = direction });
            }
        }

        return result;
    }

    /// <summary>
    /// The attributes of the links of a link type between two types, given as "parent:child:link" type ids; an attribute
    /// is copied to a new version when the type link is kept on a new version, and to a copy when it is kept on a copy.
    /// </summary>
    private static List<GetLinkAttrForTypes2OutputDto> TypeLinkAttributes(PlmStore store, string ids)
    {
        string[] parts = ids.Split(':');
        if (parts.Length != 3 || !parts.All(part => int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)))
        {
            throw new StandInException(400, "Ожидаются идентификаторы типов родителя, потомка и связи через двоеточие", $"Получено '{ids}'");
        }

        int[] values = parts.Select(part => int.Parse(part, CultureInfo.InvariantCulture)).ToArray();
        TypeRecord parent = store.TypeById(values[0]);
        TypeRecord child = store.TypeById(values[1]);
        LinkTypeRecord linkType = store.LinkTypes.FirstOrDefault(item => item.Id == values[2]) ?? throw PlmStore.NotFound($"Тип связи {values[2]} не найден");
        return store.TypeLinksFor(parent.Id, child.Id, linkType.Id)
            .SelectMany(typeLink => typeLink.Attributes.Select(name => (typeLink, attribute: store.Attributes.FirstOrDefault(item => item.Name == name))))
            .Where(item => item.attribute != null)
            .DistinctBy(item => item.attribute.Id)
            .Select(item => new GetLinkAttrForTypes2OutputDto
            {
                Id = item.attribute.Id,
                Name = item.attribute.Name,
                OnCreateVersion = item.typeLink.OnCreateVersion > 0 ? 1 : 0,
                OnCreateCopy = item.typeLink.OnCreateCopy is 1 or 2 ? 1 : 0
            })
            .ToList();
    }

    /// <summary>
    /// The access to each attribute of the links of a link type between two types (by names), in each state of the parent type.
    /// </summary>
    private static List<GetLinkAttrFor2Mode3OutputDto> LinkAttributeAccess(PlmStore store, string parentType, string childType, string linkType)
    {
        TypeRecord parent = store.TypeByName(Required(parentType, nameof(parentType)));
        TypeRecord child = store.TypeByName(Required(childType, nameof(childType)));
        LinkTypeRecord link = store.LinkTypeByName(Required(linkType, nameof(linkType)));
        List<StateRecord> states = store.StatesOfType(parent.Id);
        return store.TypeLinksFor(parent.Id, child.Id, link.Id)
            .SelectMany(typeLink => typeLink.Attributes).Distinct()
            .Select(name => store.Attributes.FirstOrDefault(item => item.Name == name)).Where(item => item != null)
            .SelectMany(attribute => states.Select(state => new GetLinkAttrFor2Mode3OutputDto
            {
                AttributeName = attribute.Name,
                StateId = state.Id,
                AccessLevelByRole = Access(attribute, state)
            }))
            .ToList();
    }

    /// <summary>
    /// The type links the type takes part in as parent or child (also those declared on its base types, named after the type
    /// and marked inherited), with their settings.
    /// </summary>
    private static List<GetAllTypeLinksOutputDto> AllTypeLinks(PlmStore store, TypeRecord type)
    {
        var ids = store.TypeAndBases(type.Id).Select(item => item.Id).ToList();
        var result = new List<GetAllTypeLinksOutputDto>();
        foreach (TypeLinkRecord typeLink in store.TypeLinks.OrderBy(item => item.Id))
        {
            if (ids.Contains(typeLink.ParentTypeId))
            {
                result.Add(TypeLinkDto(store, typeLink, type.Id, typeLink.ChildTypeId));
            }

            if (ids.Contains(typeLink.ChildTypeId))
            {
                result.Add(TypeLinkDto(store, typeLink, typeLink.ParentTypeId, type.Id));
            }
        }

        return result.DistinctBy(item => (item.ParentTypeId, item.ChildTypeId, item.LinkTypeId)).ToList();
    }

    private static GetAllTypeLinksOutputDto TypeLinkDto(PlmStore store, TypeLinkRecord typeLink, int parentTypeId, int childTypeId)
    {
        TypeRecord parent = store.TypeById(parentTypeId);
        TypeRecord child = store.TypeById(childTypeId);
        LinkTypeRecord linkType = store.LinkTypes.FirstOrDefault(item => item.Id == typeLink.LinkTypeId) ?? throw PlmStore.NotFound($"Тип связи {typeLink.LinkTypeId} не найден");
        return new GetAllTypeLinksOutputDto
        {
            Id = typeLink.Id,
            ParentTypeId = parent.Id,
            ParentTypeName = parent.Name,
            ChildTypeId = child.Id,
            ChildTypeName = child.Name,
            ChildTypeAlias = child.Name,
            LinkTypeId = linkType.Id,
            LinkTypeName = linkType.Name,
            LinkTypeAlias = linkType.Name,
            IsQuantity = linkType.IsQuantity ? 1 : 0,
            Inherited = parentTypeId != typeLink.ParentTypeId || childTypeId != typeLink.ChildTypeId ? 1 : 0,
            IsMapped = store.TypeAssociations.Any(association => association.Name == parent.Name && (association.TypeBindings ?? new List<TypeBindingDto>())
                .Any(binding => binding.LinkAssociations.Any(item => item.LinkName == linkType.Name && item.ChildType == child.Name))),
            OnCreateVersion = typeLink.OnCreateVersion,
            OnCreateCopy = typeLink.OnCreateCopy,
            IsStructural = linkType.IsVertical ? 1 : 0,
            IsOrdered = linkType.IsOrdered ? 1 : 0
        };
    }

    /// <summary>
    /// The number of distinct key values of objects of the types (all types if none) that match the mask: '*' or '%' any run of
    /// characters, '?' or '_' one character, case ignored; no mask matches every key.
    /// </summary>
    private static int KeyAttributeCounter(PlmStore store, string[] typeNames, string keyAttrMask)
    {
        var typeIds = (typeNames ?? Array.Empty<string>()).Where(name => !string.IsNullOrEmpty(name)).Select(name => store.TypeByName(name).Id).ToList();
        Regex mask = string.IsNullOrEmpty(keyAttrMask)
            ? null
            : new Regex("^" + Regex.Replace(Regex.Escape(keyAttrMask), @"\\\*|%|\\\?|_", match => match.Value is @"\*" or "%" ? ".*" : ".") + "$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
        return store.Versions
            .Where(version => typeIds.Count == 0 || typeIds.Contains(version.TypeId))
            .Where(version => mask == null || mask.IsMatch(version.Product ?? string.Empty))
            .Select(version => version.Product)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Count();
    }
}
