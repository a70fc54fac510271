// Stand-in for the PLM server: its in-memory store, seeded from Data/plm.json.
using System.Text.Json;

namespace StandInServer.Plm;

/// <summary>
/// The data of the stand-in PLM server. Every endpoint reads and changes it under <see cref="Sync"/>.
/// Areas that keep more data add it in their own part of this partial class.
/// </summary>
public partial class PlmStore
{
    public object Sync { get; } = new();

    public string DatabaseName { get; set; } = "Vertical";

    public List<TypeRecord> Types { get; set; } = new();

    public List<LinkTypeRecord> LinkTypes { get; set; } = new();

    public List<AttributeRecord> Attributes { get; set; } = new();

    public List<StateRecord> States { get; set; } = new();

    public List<TypeLinkRecord> TypeLinks { get; set; } = new();

    public List<UserRecord> Users { get; set; } = new();

    public List<PostRecord> Posts { get; set; } = new();

    public List<UnitRecord> Units { get; set; } = new();

    public List<VersionRecord> Versions { get; set; } = new();

    public List<LinkRecord> Links { get; set; } = new();

    public List<LinkEntryRecord> LinkEntries { get; set; } = new();

    public List<CheckoutRecord> Checkouts { get; set; } = new();

    public List<PrivilegeRecord> Privileges { get; set; } = new();

    public List<SecondaryViewRecord> SecondaryViews { get; set; } = new();

    public int LastId { get; set; }

    /// <summary>
    /// A new id, unique over every kind of record.
    /// </summary>
    public int NextId() => ++LastId;

    public static PlmStore Load(string path)
    {
        var store = JsonSerializer.Deserialize<PlmStore>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));
        int max = new[]
        {
            store.Types.Select(item => item.Id), store.LinkTypes.Select(item => item.Id), store.Attributes.Select(item => item.Id),
            store.States.Select(item => item.Id), store.TypeLinks.Select(item => item.Id), store.Users.Select(item => item.Id),
            store.Posts.Select(item => item.Id), store.Units.Select(item => item.Id), store.Versions.Select(item => item.Id),
            store.Links.Select(item => item.Id), store.LinkEntries.Select(item => item.Id), store.Versions.SelectMany(item => item.Files).Select(item => item.Id)
        }.SelectMany(ids => ids).DefaultIfEmpty(0).Max();
        store.LastId = Math.Max(store.LastId, max + 1000);
        return store;
    }

    public TypeRecord TypeById(int id) => Types.FirstOrDefault(item => item.Id == id) ?? throw NotFound($"Тип {id} не найден");

    public TypeRecord TypeByName(string name) => Types.FirstOrDefault(item => item.Name == name) ?? throw NotFound($"Тип '{name}' не найден");

    public LinkTypeRecord LinkTypeByName(string name) =>
        LinkTypes.FirstOrDefault(item => item.Name == name || item.InverseName == name) ?? throw NotFound($"Тип связи '{name}' не найден");

    public AttributeRecord AttributeByName(string name) => Attributes.FirstOrDefault(item => item.Name == name) ?? throw NotFound($"Атрибут '{name}' не найден");

    public StateRecord StateByName(string name) => States.FirstOrDefault(item => item.Name == name) ?? throw NotFound($"Состояние '{name}' не найдено");

    public VersionRecord VersionById(int id) => Versions.FirstOrDefault(item => item.Id == id) ?? throw NotFound($"Объект {id} не найден");

    public LinkRecord LinkById(int id) => Links.FirstOrDefault(item => item.Id == id) ?? throw NotFound($"Связь {id} не найдена");

    /// <summary>
    /// The type and its base types, nearest first.
    /// </summary>
    public IEnumerable<TypeRecord> TypeAndBases(int typeId)
    {
        for (TypeRecord type = Types.FirstOrDefault(item => item.Id == typeId); type != null; type = Types.FirstOrDefault(item => item.Id == type.ParentId))
        {
            yield return type;
        }
    }

    public static StandInException NotFound(string title) => new(404, title);

    public static StandInException BadRequest(string title) => new(400, title);
}

public class TypeRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// The base type, 0 if none.
    /// </summary>
    public int ParentId { get; set; }

    public bool IsDocument { get; set; }

    public bool IsAbstract { get; set; }

    public bool IsVersioned { get; set; } = true;

    public string KeyAttributeName { get; set; } = "Обозначение";

    public int DefaultStateId { get; set; }

    /// <summary>
    /// Names of the attributes objects of this type may have.
    /// </summary>
    public List<string> Attributes { get; set; } = new();

    /// <summary>
    /// Ids of the states objects of this type may take.
    /// </summary>
    public List<int> States { get; set; } = new();
}

public class LinkTypeRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string InverseName { get; set; }

    public bool IsVertical { get; set; } = true;

    public bool IsQuantity { get; set; }

    /// <summary>
    /// True when links of this type keep an order among the children.
    /// </summary>
    public bool IsOrdered { get; set; }
}

public class AttributeRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// The PLM's value type: 0 string, 1 integer, 2 double, 3 date and time, 5 text, 6 image, 7 blob.
    /// </summary>
    public int Type { get; set; }

    public bool IsSystem { get; set; }

    public string DefaultValue { get; set; }

    public List<string> ListValues { get; set; } = new();

    public bool OnlyListValues { get; set; }

    public string MeasureId { get; set; }
}

public class StateRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// The access the roles have to the attributes of objects in this state: 1 read, 2 edit.
    /// </summary>
    public int AttributeAccess { get; set; } = 2;
}

/// <summary>
/// A link type allowed from a parent type to a child type, with the link attributes it may carry.
/// </summary>
public class TypeLinkRecord
{
    public int Id { get; set; }

    public int ParentTypeId { get; set; }

    public int ChildTypeId { get; set; }

    public int LinkTypeId { get; set; }

    public List<string> Attributes { get; set; } = new();

    public int OnCreateVersion { get; set; }

    public int OnCreateCopy { get; set; }
}

public class UserRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string FullName { get; set; }

    public Guid SsoGuid { get; set; }

    /// <summary>
    /// The posts and units the user holds: rights granted to them apply to the user too.
    /// </summary>
    public List<int> PostIds { get; set; } = new();

    public List<int> UnitIds { get; set; } = new();
}

public class PostRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string SsoGuid { get; set; }
}

public class UnitRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string SsoGuid { get; set; }
}

/// <summary>
/// A version of an object: the PLM's object id is the version id; versions of one object share MainId.
/// </summary>
public class VersionRecord
{
    public int Id { get; set; }

    public int MainId { get; set; }

    /// <summary>
    /// The version this one was made from, 0 if not known (then the one made before it counts).
    /// </summary>
    public int ParentVersionId { get; set; }

    public int TypeId { get; set; }

    /// <summary>
    /// The object's key (its key attribute value).
    /// </summary>
    public string Product { get; set; }

    public string Version { get; set; } = "1";

    public int StateId { get; set; }

    /// <summary>
    /// The checkout that holds the object, 0 if none.
    /// </summary>
    public int LockId { get; set; }

    public string Location { get; set; }

    public bool IsProject { get; set; }

    public DateTime Created { get; set; } = DateTime.Now;

    public DateTime Modified { get; set; } = DateTime.Now;

    public string Author { get; set; }

    public string Modifier { get; set; }

    private Dictionary<string, AttributeValue> _attributes = new();

    /// <summary>
    /// The values: inside the session of the checkout holding the version, its own copy (kept apart until check-in).
    /// </summary>
    public Dictionary<string, AttributeValue> Attributes
    {
        get => LockId != 0 && LockId == PlmServer.SessionCheckout.Value ? CheckoutAttributes ??= PlmStore.CopyValues(_attributes) : _attributes;
        set => _attributes = value;
    }

    /// <summary>
    /// The values as the checkout holding the version changed them, null if it did not read or change them.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public Dictionary<string, AttributeValue> CheckoutAttributes { get; set; }

    public List<FileRecord> Files { get; set; } = new();
}

public class AttributeValue
{
    public string Value { get; set; }

    public string UnitId { get; set; }

    public byte[] Blob { get; set; }

    public string DisplayValue { get; set; }
}

/// <summary>
/// A link from a parent version to a child version.
/// </summary>
public class LinkRecord
{
    public int Id { get; set; }

    public int ParentId { get; set; }

    public int ChildId { get; set; }

    public int LinkTypeId { get; set; }

    public double MinQuantity { get; set; }

    public double? MaxQuantity { get; set; }

    public int? Order { get; set; }

    public Dictionary<string, AttributeValue> Attributes { get; set; } = new();
}

public class LinkEntryRecord
{
    public int Id { get; set; }

    public int LinkId { get; set; }

    public int Kind { get; set; }

    public string Guid { get; set; } = System.Guid.NewGuid().ToString();

    public string FamilyKey { get; set; }

    public string CadKey { get; set; }

    public string CadPlacement { get; set; }

    public double MinQuantity { get; set; }

    public double MaxQuantity { get; set; }

    public Dictionary<string, AttributeValue> Attributes { get; set; } = new();
}

public class FileRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string LocalName { get; set; }

    public byte[] Data { get; set; } = Array.Empty<byte>();

    public DateTime Created { get; set; } = DateTime.Now;

    public DateTime Modified { get; set; } = DateTime.Now;

    public bool ReadOnly { get; set; }
}

public class CheckoutRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string DbName { get; set; }

    public string Description { get; set; }

    public DateTime Created { get; set; } = DateTime.Now;

    public List<int> VersionIds { get; set; } = new();

    /// <summary>
    /// The users connected to the checkout.
    /// </summary>
    public List<string> Users { get; set; } = new();
}

/// <summary>
/// A right granted on a version: owner type as PermissionOwnerType (1 unit, 2 post, 4 role, 8 user).
/// </summary>
public class PrivilegeRecord
{
    public int VersionId { get; set; }

    public int OwnerType { get; set; }

    public int OwnerId { get; set; }

    public int AccessLevel { get; set; }
}

public class SecondaryViewRecord
{
    public int Id { get; set; }

    public int VersionId { get; set; }

    public int ParentId { get; set; }

    public int Number { get; set; }

    public int CreatorId { get; set; }

    public string CreatorName { get; set; }

    public DateTime Created { get; set; } = DateTime.Now;

    public string FileExtension { get; set; }

    public byte[] Data { get; set; } = Array.Empty<byte>();
}
