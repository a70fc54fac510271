// Stand-in for the PLM server: the configuration part of its in-memory store (effectivities and their rules, change
// groups and variants, object configurations, the users' current configurations), the caller's access to a version,
// and the viewing sessions of secondary views.
namespace StandInServer.Plm;

public partial class PlmStore
{
    /// <summary>
    /// Effectivity types (seed key "effTypes").
    /// </summary>
    public List<EffTypeRecord> EffTypes { get; set; } = new();

    /// <summary>
    /// Effectivities of versions (LinkId 0) and of links (seed key "effectivities").
    /// </summary>
    public List<EffectivityRecord> Effectivities { get; set; } = new();

    /// <summary>
    /// Effectivity rules (seed key "effRules").
    /// </summary>
    public List<EffRuleRecord> EffRules { get; set; } = new();

    public List<ChangeGroupRecord> ChangeGroups { get; set; } = new();

    public List<ChangeVariantRecord> ChangeVariants { get; set; } = new();

    /// <summary>
    /// The links that belong to change variants.
    /// </summary>
    public List<VariantMemberRecord> VariantMembers { get; set; } = new();

    /// <summary>
    /// Each user's current configuration (the change variants chosen) and whether it is used.
    /// </summary>
    public List<CurrentConfigRecord> CurrentConfigs { get; set; } = new();

    public List<C3dSessionRecord> C3dSessions { get; set; } = new();

    /// <summary>
    /// A new id for the records of this part, above every id they were seeded with.
    /// </summary>
    public int NextConfigurationId()
    {
        int max = new[]
        {
            EffTypes.Select(item => item.Id), Effectivities.Select(item => item.Id), EffRules.Select(item => item.Id),
            EffRules.SelectMany(item => item.Components).Select(item => item.Id), ChangeGroups.Select(item => item.Id),
            ChangeVariants.Select(item => item.Id), SecondaryViews.Select(item => item.Id)
        }.SelectMany(ids => ids).DefaultIfEmpty(0).Max();
        if (LastId < max)
        {
            LastId = max;
        }

        return NextId();
    }

    public UserRecord UserByName(string name) => Users.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The access level (0 none, 1 read, 2 change, 3 full) the user has to the version: full when no rights are
    /// granted on it, otherwise the highest level granted to the user or to a post or unit the user holds.
    /// </summary>
    public int AccessLevelOf(VersionRecord version, string userName)
    {
        List<PrivilegeRecord> rights = Privileges.Where(item => item.VersionId == version.Id).ToList();
        if (rights.Count == 0)
        {
            return 3;
        }

        UserRecord user = UserByName(userName);
        if (user == null)
        {
            return 0;
        }

        return rights.Where(item => (item.OwnerType == 8 && item.OwnerId == user.Id) || (item.OwnerType == 2 && user.PostIds.Contains(item.OwnerId))
                || (item.OwnerType == 1 && user.UnitIds.Contains(item.OwnerId)))
            .Select(item => item.AccessLevel).DefaultIfEmpty(0).Max();
    }

    /// <summary>
    /// The user's current configuration, made empty on first use.
    /// </summary>
    public CurrentConfigRecord CurrentConfigOf(string userName)
    {
        CurrentConfigRecord config = CurrentConfigs.FirstOrDefault(item => string.Equals(item.UserName, userName, StringComparison.OrdinalIgnoreCase));
        if (config == null)
        {
            config = new CurrentConfigRecord { UserName = userName };
            CurrentConfigs.Add(config);
        }

        return config;
    }

    public ChangeGroupRecord ChangeGroupById(int id) => ChangeGroups.FirstOrDefault(item => item.Id == id) ?? throw NotFound($"Группа изменений {id} не найдена");

    public ChangeVariantRecord ChangeVariantById(int id) => ChangeVariants.FirstOrDefault(item => item.Id == id) ?? throw NotFound($"Вариант изменений {id} не найден");

    /// <summary>
    /// The variant of the group that is in effect for the user: the one of the current configuration, else the basic
    /// one, null if neither.
    /// </summary>
    public ChangeVariantRecord ActiveVariantOf(ChangeGroupRecord group, string userName)
    {
        List<int> chosen = CurrentConfigOf(userName).VariantIds;
        List<ChangeVariantRecord> variants = ChangeVariants.Where(item => item.GroupId == group.Id).ToList();
        return variants.FirstOrDefault(item => chosen.Contains(item.Id)) ?? variants.FirstOrDefault(item => item.IsBasic);
    }

    /// <summary>
    /// Whether the link is in the user's configuration: always when the user does not use the current configuration;
    /// otherwise a link that belongs to variants of a group is in it only if one of them is the group's variant in
    /// effect (a group without one leaves its links in).
    /// </summary>
    public bool LinkInCurrentConfig(LinkRecord link, string userName)
    {
        if (!CurrentConfigOf(userName).UseCurrentConfig)
        {
            return true;
        }

        List<ChangeVariantRecord> variants = VariantMembers.Where(item => item.LinkId == link.Id)
            .Select(item => ChangeVariants.FirstOrDefault(variant => variant.Id == item.VariantId)).Where(item => item != null).ToList();
        foreach (IGrouping<int, ChangeVariantRecord> group in variants.GroupBy(item => item.GroupId))
        {
            ChangeGroupRecord record = ChangeGroups.FirstOrDefault(item => item.Id == group.Key);
            ChangeVariantRecord active = record == null ? null : ActiveVariantOf(record, userName);
            if (active != null && group.All(item => item.Id != active.Id))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Removes the change group with its variants, their members and every reference to them.
    /// </summary>
    public void RemoveChangeGroup(ChangeGroupRecord group)
    {
        foreach (ChangeVariantRecord variant in ChangeVariants.Where(item => item.GroupId == group.Id).ToList())
        {
            RemoveChangeVariant(variant);
        }

        ChangeGroups.Remove(group);
    }

    public void RemoveChangeVariant(ChangeVariantRecord variant)
    {
        ChangeVariants.Remove(variant);
        VariantMembers.RemoveAll(item => item.VariantId == variant.Id);
        CurrentConfigs.ForEach(config => config.VariantIds.Remove(variant.Id));
    }
}

/// <summary>
/// An effectivity type: the attributes (names of store attributes) its effectivities carry.
/// </summary>
public class EffTypeRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Its effectivities may name the end product they hold for.
    /// </summary>
    public bool CanRefEndProduct { get; set; }

    public List<string> Attributes { get; set; } = new();
}

/// <summary>
/// An effectivity of a link (VersionId the end product it holds for, 0 for any). A value is a list of single values and ranges
/// ("1..10", open ends allowed) separated by ',' or ';'.
/// </summary>
public class EffectivityRecord
{
    public int Id { get; set; }

    public int EffTypeId { get; set; }

    public int VersionId { get; set; }

    public int LinkId { get; set; }

    /// <summary>
    /// Values by attribute name.
    /// </summary>
    public Dictionary<string, string> Values { get; set; } = new();
}

/// <summary>
/// An effectivity rule: its parameters and its components, tried in the order of their positions; the first
/// component that some versions of an object pass selects them.
/// </summary>
public class EffRuleRecord
{
    public int Id { get; set; }

    public string Name { get; set; }

    public List<EffRuleParamRecord> Params { get; set; } = new();

    public List<EffRuleComponentRecord> Components { get; set; } = new();
}

/// <summary>
/// A parameter of a rule; ParamType as the clients use it: 0 version state, 1 attribute, 2 attribute type,
/// 3 effectivity (ParamName names an attribute of an effectivity type).
/// </summary>
public class EffRuleParamRecord
{
    public int ParamType { get; set; }

    public string ParamName { get; set; }

    /// <summary>
    /// The value type as for attributes (3 date and time).
    /// </summary>
    public int ValueType { get; set; }

    public string DefaultValue { get; set; }

    public bool IsQuickChange { get; set; }

    /// <summary>
    /// 1: the default of a date is the current date.
    /// </summary>
    public int DefaultValueType { get; set; }
}

public class EffRuleComponentRecord
{
    public int Id { get; set; }

    public int Position { get; set; }

    /// <summary>
    /// Selects every version that passes, not only the last one.
    /// </summary>
    public bool AllVersions { get; set; }

    /// <summary>
    /// The conditions a version must meet, all of them.
    /// </summary>
    public List<EffComponentParamRecord> Params { get; set; } = new();
}

public class EffComponentParamRecord
{
    public int ParamType { get; set; }

    public string ParamName { get; set; }

    public string ParamValue { get; set; }

    public int ValueType { get; set; }

    public bool IsAnyValue { get; set; }

    public bool IsQuickChange { get; set; }

    /// <summary>
    /// The condition asks for no value.
    /// </summary>
    public bool IsNoValue { get; set; }
}

/// <summary>
/// A change group of a version; GroupType 0 consumer, 1 production, 2 unchangeable.
/// </summary>
public class ChangeGroupRecord
{
    public int Id { get; set; }

    public int VersionId { get; set; }

    public string Name { get; set; }

    public int GroupType { get; set; }
}

public class ChangeVariantRecord
{
    public int Id { get; set; }

    public int GroupId { get; set; }

    public string Name { get; set; }

    public bool IsBasic { get; set; }
}

public class VariantMemberRecord
{
    public int VariantId { get; set; }

    public int LinkId { get; set; }
}

public class CurrentConfigRecord
{
    public string UserName { get; set; }

    public bool UseCurrentConfig { get; set; }

    public List<int> VariantIds { get; set; } = new();
}

/// <summary>
/// A session viewing 3D models: the model addresses it holds.
/// </summary>
public class C3dSessionRecord
{
    public string Uuid { get; set; }

    public string UserName { get; set; }

    public List<string> Models { get; set; } = new();

    public DateTime Updated { get; set; } = DateTime.Now;
}
