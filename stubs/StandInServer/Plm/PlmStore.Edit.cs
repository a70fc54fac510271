// Stand-in for the PLM server: store helpers of the editing areas (EditObject, Pdm, CheckOut, File).
using System.Globalization;

namespace StandInServer.Plm;

public partial class PlmStore
{
    /// <summary>
    /// The version named by type, product and version number; an empty version number names the latest version.
    /// </summary>
    public VersionRecord FindVersion(string typeName, string product, string version)
    {
        int typeId = TypeByName(typeName).Id;
        IEnumerable<VersionRecord> versions = Versions.Where(item => item.TypeId == typeId && item.Product == product);
        VersionRecord found = string.IsNullOrEmpty(version) ? versions.MaxBy(item => item.Id) : versions.FirstOrDefault(item => item.Version == version);
        return found ?? throw NotFound($"Объект '{typeName}' '{product}' '{version}' не найден");
    }

    /// <summary>
    /// The default state of the type, taken from its nearest base when it has none of its own.
    /// </summary>
    public int DefaultStateOf(int typeId) => TypeAndBases(typeId).Select(item => item.DefaultStateId).FirstOrDefault(id => id != 0);

    /// <summary>
    /// The state named, checked against the states the type (or its bases) allows; an empty name gives the default state.
    /// </summary>
    public int StateFor(int typeId, string stateName)
    {
        if (string.IsNullOrEmpty(stateName))
        {
            return DefaultStateOf(typeId);
        }

        StateRecord state = StateByName(stateName);
        List<int> allowed = TypeAndBases(typeId).SelectMany(item => item.States).ToList();
        if (allowed.Count > 0 && !allowed.Contains(state.Id))
        {
            throw BadRequest($"Состояние '{stateName}' не допустимо для типа '{TypeById(typeId).Name}'");
        }

        return state.Id;
    }

    /// <summary>
    /// The attribute, checked to be allowed for objects of the type (its own or its bases' attributes).
    /// </summary>
    public AttributeRecord ObjectAttribute(int typeId, string name)
    {
        AttributeRecord attribute = AttributeByName(name);
        if (!TypeAndBases(typeId).Any(item => item.Attributes.Contains(name) || item.KeyAttributeName == name))
        {
            throw BadRequest($"Атрибут '{name}' не допустим для типа '{TypeById(typeId).Name}'");
        }

        return attribute;
    }

    /// <summary>
    /// The type links that allow a link of the type from the parent type to the child type (base types count).
    /// </summary>
    public List<TypeLinkRecord> TypeLinksFor(int parentTypeId, int childTypeId, int linkTypeId)
    {
        List<int> parents = TypeAndBases(parentTypeId).Select(item => item.Id).ToList();
        List<int> children = TypeAndBases(childTypeId).Select(item => item.Id).ToList();
        return TypeLinks.Where(item => item.LinkTypeId == linkTypeId && parents.Contains(item.ParentTypeId) && children.Contains(item.ChildTypeId)).ToList();
    }

    /// <summary>
    /// The attribute, checked to be allowed on the link by its type link.
    /// </summary>
    public AttributeRecord LinkAttribute(LinkRecord link, string name)
    {
        AttributeRecord attribute = AttributeByName(name);
        VersionRecord parent = VersionById(link.ParentId);
        VersionRecord child = VersionById(link.ChildId);
        if (!TypeLinksFor(parent.TypeId, child.TypeId, link.LinkTypeId).Any(item => item.Attributes.Contains(name)))
        {
            throw BadRequest($"Атрибут '{name}' не допустим для связи {link.Id}");
        }

        return attribute;
    }

    /// <summary>
    /// Checks a value against the attribute: numbers must be numbers, list-only attributes take list values.
    /// </summary>
    public static void CheckValue(AttributeRecord attribute, string value)
    {
        if (attribute.Type is 1 or 2 && !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
        {
            throw BadRequest($"Значение '{value}' не является числом (атрибут '{attribute.Name}')");
        }

        if (attribute.OnlyListValues && attribute.ListValues.Count > 0 && !attribute.ListValues.Contains(value))
        {
            throw BadRequest($"Значение '{value}' не входит в список значений атрибута '{attribute.Name}'");
        }
    }

    /// <summary>
    /// Sets (or with delete removes) a value in an attribute set; the display text of a new value is cleared.
    /// </summary>
    public static void SetValue(Dictionary<string, AttributeValue> values, AttributeRecord attribute, string value, string unitId, bool delete)
    {
        if (delete)
        {
            values.Remove(attribute.Name);
            return;
        }

        CheckValue(attribute, value);
        values[attribute.Name] = new AttributeValue { Value = value, UnitId = string.IsNullOrEmpty(unitId) ? null : unitId };
    }

    /// <summary>
    /// Marks the version as changed by the user.
    /// </summary>
    public static void Touch(VersionRecord version, string user)
    {
        version.Modified = DateTime.Now;
        version.Modifier = user;
    }

    /// <summary>
    /// Refuses a second object of the type with the key.
    /// </summary>
    public void CheckUniqueProduct(int typeId, string product, int exceptMainId = 0)
    {
        if (string.IsNullOrEmpty(product))
        {
            throw BadRequest("Не задано значение ключевого атрибута");
        }

        if (Versions.Any(item => item.TypeId == typeId && item.Product == product && item.MainId != exceptMainId))
        {
            throw BadRequest($"Объект '{TypeById(typeId).Name}' '{product}' уже существует");
        }
    }

    /// <summary>
    /// Renames every version of the object: product and key attribute.
    /// </summary>
    public void RenameObject(int mainId, string newProduct, string user)
    {
        List<VersionRecord> versions = Versions.Where(item => item.MainId == mainId).ToList();
        CheckUniqueProduct(versions[0].TypeId, newProduct, mainId);
        string key = TypeById(versions[0].TypeId).KeyAttributeName;
        foreach (VersionRecord version in versions)
        {
            version.Product = newProduct;
            version.Attributes[key] = new AttributeValue { Value = newProduct };
            Touch(version, user);
        }
    }

    /// <summary>
    /// A new object (its first version) of the type with the key.
    /// </summary>
    public VersionRecord CreateObject(TypeRecord type, string product, string user, string stateName = null)
    {
        if (type.IsAbstract)
        {
            throw BadRequest($"Тип '{type.Name}' абстрактный");
        }

        CheckUniqueProduct(type.Id, product);
        int id = NextId();
        var version = new VersionRecord
        {
            Id = id,
            MainId = id,
            TypeId = type.Id,
            Product = product,
            Version = "1",
            StateId = StateFor(type.Id, stateName),
            Author = user,
            Modifier = user,
            Created = DateTime.Now,
            Modified = DateTime.Now
        };
        version.Attributes[type.KeyAttributeName] = new AttributeValue { Value = product };
        Versions.Add(version);
        return version;
    }

    /// <summary>
    /// The next free version number of the object: the 1-based segment given is increased and later segments dropped;
    /// segment 0 increases the last segment.
    /// </summary>
    public string NextVersionNumber(VersionRecord source, int segment)
    {
        List<int> numbers = source.Version.Split('.').Select(item => int.TryParse(item, out int number) ? number : 0).ToList();
        int index = segment < 1 ? numbers.Count - 1 : segment - 1;
        while (numbers.Count <= index)
        {
            numbers.Add(0);
        }

        numbers = numbers.Take(index + 1).ToList();
        HashSet<string> taken = Versions.Where(item => item.MainId == source.MainId).Select(item => item.Version).ToHashSet();
        string result;
        do
        {
            numbers[index]++;
            result = string.Join('.', numbers);
        }
        while (taken.Contains(result));
        return result;
    }

    public static Dictionary<string, AttributeValue> CopyValues(Dictionary<string, AttributeValue> values) =>
        values.ToDictionary(item => item.Key, item => new AttributeValue
        {
            Value = item.Value.Value,
            UnitId = item.Value.UnitId,
            Blob = item.Value.Blob?.ToArray(),
            DisplayValue = item.Value.DisplayValue
        });

    public FileRecord CopyFile(FileRecord file, string name = null, string localName = null) => new()
    {
        Id = NextId(),
        Name = string.IsNullOrEmpty(name) ? file.Name : name,
        LocalName = string.IsNullOrEmpty(localName) ? file.LocalName : localName,
        Data = file.Data.ToArray(),
        Created = file.Created,
        Modified = file.Modified,
        ReadOnly = file.ReadOnly
    };

    /// <summary>
    /// Copies the link, with its attributes and entries, onto another parent.
    /// </summary>
    public LinkRecord CopyLink(LinkRecord link, int parentId)
    {
        var copy = new LinkRecord
        {
            Id = NextId(),
            ParentId = parentId,
            ChildId = link.ChildId,
            LinkTypeId = link.LinkTypeId,
            MinQuantity = link.MinQuantity,
            MaxQuantity = link.MaxQuantity,
            Order = link.Order,
            Attributes = CopyValues(link.Attributes)
        };
        Links.Add(copy);
        foreach (LinkEntryRecord entry in LinkEntries.Where(item => item.LinkId == link.Id).ToList())
        {
            LinkEntries.Add(new LinkEntryRecord
            {
                Id = NextId(),
                LinkId = copy.Id,
                Kind = entry.Kind,
                Guid = entry.Guid,
                FamilyKey = entry.FamilyKey,
                CadKey = entry.CadKey,
                CadPlacement = entry.CadPlacement,
                MinQuantity = entry.MinQuantity,
                MaxQuantity = entry.MaxQuantity,
                Attributes = CopyValues(entry.Attributes)
            });
        }

        return copy;
    }

    /// <summary>
    /// The next order among the parent's links of the link type.
    /// </summary>
    public int NextLinkOrder(int parentId, int linkTypeId) =>
        Links.Where(item => item.ParentId == parentId && item.LinkTypeId == linkTypeId).Select(item => item.Order ?? 0).DefaultIfEmpty(0).Max() + 1;

    public void DeleteLink(LinkRecord link)
    {
        Links.Remove(link);
        LinkEntries.RemoveAll(item => item.LinkId == link.Id);
    }

    /// <summary>
    /// Deletes the version with its links, rights, secondary views and checkout entries.
    /// </summary>
    public void DeleteVersion(VersionRecord version)
    {
        foreach (LinkRecord link in Links.Where(item => item.ParentId == version.Id || item.ChildId == version.Id).ToList())
        {
            DeleteLink(link);
        }

        Privileges.RemoveAll(item => item.VersionId == version.Id);
        SecondaryViews.RemoveAll(item => item.VersionId == version.Id);
        foreach (CheckoutRecord checkout in Checkouts)
        {
            checkout.VersionIds.Remove(version.Id);
        }

        Versions.Remove(version);
    }

    /// <summary>
    /// The checkout named; an empty or own database name means this database.
    /// </summary>
    public CheckoutRecord CheckoutByName(string name, string dbName)
    {
        if (!string.IsNullOrEmpty(dbName) && dbName != DatabaseName)
        {
            throw NotFound($"База данных '{dbName}' не найдена");
        }

        return Checkouts.FirstOrDefault(item => item.Name == name) ?? throw NotFound($"Выборка '{name}' не найдена");
    }
}
