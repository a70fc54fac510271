// Stand-in for the PLM server's web API: the Effectivity and ObjectConfiguration areas (groups made inside), answered
// from the in-memory store: effectivity types, rules and effectivities, the structure filtered by a rule, change groups
// and variants, and whether each user works in his current configuration.
using System.Globalization;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Loodsman.DataModels;

namespace StandInServer.Plm;

public static class ConfigurationEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        MapEffectivity(api.MapGroup("/Effectivity"));
        MapObjectConfiguration(api.MapGroup("/ObjectConfiguration"));
    }

    #region Effectivity

    private static void MapEffectivity(RouteGroupBuilder group)
    {
        group.MapPost("/get-dynamic-linked-objects", GetDynamicLinkedObjects);
        group.MapPost("/get-dynamic-full-tree", GetDynamicFullTree);
        group.MapPost("/check-object-by-eff-rule", CheckObjectByEffRule);
        group.MapGet("/get-effs", (PlmStore store) =>
        {
            lock (store.Sync)
            {
                return store.EffTypes.Select(item => new GetEffsOutputDto { Id = item.Id, Name = item.Name ?? string.Empty, CanRefEndProduct = item.CanRefEndProduct }).ToList();
            }
        });
        group.MapGet("/get-eff-rules", (PlmStore store) =>
        {
            lock (store.Sync)
            {
                return store.EffRules.Select(item => new GetEffRulesOutputDto { Id = item.Id, Name = item.Name ?? string.Empty }).ToList();
            }
        });
        group.MapGet("/get-rule-params", (PlmStore store, int? ruleId) =>
        {
            lock (store.Sync)
            {
                IEnumerable<EffRuleRecord> rules = ruleId == null ? store.EffRules : new[] { RuleById(store, ruleId.Value) };
                return rules.SelectMany(rule => rule.Params).Select(item => new GetRuleParamsOutputDto
                {
                    ParamType = item.ParamType,
                    ParamName = item.ParamName ?? string.Empty,
                    ValueType = item.ValueType,
                    DefaultValue = item.DefaultValue ?? string.Empty,
                    IsQuickChange = item.IsQuickChange,
                    DefaultValueType = item.DefaultValueType
                }).ToList();
            }
        });
        group.MapGet("/get-rule-components", (PlmStore store, int ruleId) =>
        {
            lock (store.Sync)
            {
                return RuleById(store, ruleId).Components.OrderBy(item => item.Position)
                    .Select(item => new GetRuleComponentsOutputDto { Id = item.Id, Position = item.Position }).ToList();
            }
        });
        group.MapGet("/get-rule-component-params", (PlmStore store, int ruleComponentId) =>
        {
            lock (store.Sync)
            {
                EffRuleComponentRecord component = store.EffRules.SelectMany(rule => rule.Components).FirstOrDefault(item => item.Id == ruleComponentId)
                    ?? throw PlmStore.NotFound($"Компонент правила {ruleComponentId} не найден");
                return component.Params.Select(item => new GetRuleComponentParamsOutputDto
                {
                    ParamType = item.ParamType,
                    ParamName = item.ParamName,
                    ParamValue = item.ParamValue,
                    ValueType = item.ValueType,
                    IsAnyValue = item.IsAnyValue ? 1 : 0,
                    IsQuickChange = item.IsQuickChange ? 1 : 0,
                    IsNoValue = item.IsNoValue
                }).ToList();
            }
        });
        group.MapGet("/get-link-version-effectivities", (PlmStore store, int linkId, int versionId) =>
        {
            lock (store.Sync)
            {
                return LinkEffectivities(store, linkId, versionId).Select(item => new GetLinkVersionEffectivitiesOutputDto
                {
                    EffId = item.Id,
                    EffTypeId = item.EffTypeId,
                    EffTypeName = store.EffTypes.FirstOrDefault(type => type.Id == item.EffTypeId)?.Name ?? string.Empty
                }).ToList();
            }
        });
        group.MapGet("/get-link-effectivity-attribute-values", (PlmStore store, int linkId, int versionId) =>
        {
            lock (store.Sync)
            {
                return LinkEffectivities(store, linkId, versionId).SelectMany(eff => EffectivityValues(store, eff).Select(item => new GetLinkEffectivityAttributeValuesOutputDto
                {
                    EffId = eff.Id,
                    AttrId = item.Attribute.Id,
                    AttrName = item.Attribute.Name,
                    AttrValue = item.Value ?? string.Empty
                })).ToList();
            }
        });
        group.MapPost("/add-link-effectivity", (PlmStore store, AddLinkEffectivityInputDto body) =>
        {
            lock (store.Sync)
            {
                store.LinkById(body.LinkId);
                if (body.VersionId != 0)
                {
                    store.VersionById(body.VersionId);
                }

                EffTypeRecord type = EffTypeById(store, body.EffTypeId);
                var eff = new EffectivityRecord { Id = store.NextConfigurationId(), EffTypeId = type.Id, LinkId = body.LinkId, VersionId = body.VersionId };
                store.Effectivities.Add(eff);
                return eff.Id;
            }
        });
        group.MapPost("/set-link-effectivity-attribute-value", (PlmStore store, SetLinkEffectivityAttributeValueInputDto body) =>
        {
            lock (store.Sync)
            {
                SetEffectivityValue(store, body.EffId, body.AttrId, body.AttrValue);
            }

            return Results.Ok();
        });
    }

    private static EffTypeRecord EffTypeById(PlmStore store, int id) =>
        store.EffTypes.FirstOrDefault(item => item.Id == id) ?? throw PlmStore.NotFound($"Тип применяемости {id} не найден");

    private static EffRuleRecord RuleById(PlmStore store, int id) =>
        store.EffRules.FirstOrDefault(item => item.Id == id) ?? throw PlmStore.NotFound($"Правило применяемости {id} не найдено");

    private static List<AttributeRecord> EffTypeAttributes(PlmStore store, EffTypeRecord type) =>
        type.Attributes.Select(name => store.Attributes.FirstOrDefault(item => item.Name == name)).Where(item => item != null).ToList();

    /// <summary>
    /// The effectivities of the link; versionId other than 0 keeps those for that end product and those for any.
    /// </summary>
    private static List<EffectivityRecord> LinkEffectivities(PlmStore store, int linkId, int versionId)
    {
        store.LinkById(linkId);
        if (versionId != 0)
        {
            store.VersionById(versionId);
        }

        return store.Effectivities.Where(item => item.LinkId == linkId && (versionId == 0 || item.VersionId == 0 || item.VersionId == versionId)).ToList();
    }

    /// <summary>
    /// Every attribute of the effectivity's type with the value the effectivity holds (null if none).
    /// </summary>
    private static IEnumerable<(EffTypeRecord Type, AttributeRecord Attribute, string Value)> EffectivityValues(PlmStore store, EffectivityRecord eff)
    {
        EffTypeRecord type = store.EffTypes.FirstOrDefault(item => item.Id == eff.EffTypeId);
        if (type == null)
        {
            return Enumerable.Empty<(EffTypeRecord, AttributeRecord, string)>();
        }

        return EffTypeAttributes(store, type).Select(attribute => (type, attribute, eff.Values.TryGetValue(attribute.Name, out string value) ? value : null)).ToList();
    }

    private static void SetEffectivityValue(PlmStore store, int effId, int attrId, string value)
    {
        EffectivityRecord eff = store.Effectivities.FirstOrDefault(item => item.Id == effId)
            ?? throw PlmStore.NotFound($"Применяемость {effId} не найдена");
        AttributeRecord attribute = store.Attributes.FirstOrDefault(item => item.Id == attrId) ?? throw PlmStore.NotFound($"Атрибут {attrId} не найден");
        EffTypeRecord type = EffTypeById(store, eff.EffTypeId);
        if (!type.Attributes.Contains(attribute.Name))
        {
            throw PlmStore.BadRequest($"У типа применяемости '{type.Name}' нет атрибута '{attribute.Name}'");
        }

        if (string.IsNullOrEmpty(value))
        {
            eff.Values.Remove(attribute.Name);
        }
        else
        {
            eff.Values[attribute.Name] = value;
        }
    }

    /// <summary>
    /// The links of the version of the link types asked for: down ones (the version is the parent, direction 0), up ones
    /// (the version is the child, direction 1) and horizontal ones both ways; each with the versions of the linked object
    /// that pass the rule.
    /// </summary>
    private static List<GetDynamicLinkedObjectsOutputDto> GetDynamicLinkedObjects(PlmStore store, HttpContext context, GetDynamicLinkedObjectsInputDto body)
    {
        string user = PlmServer.UserName(context);
        lock (store.Sync)
        {
            VersionRecord version = store.VersionById(body.VersionId);
            var filter = new RuleFilter(store, user, body.RuleId, body.IsExactStructure, body.FinalProductId,
                (body.QuickParameterValues ?? new List<QuickParameterValueDto>()).Where(item => item != null).Select(item => new QuickValue(item.Type, item.Name, item.Value, item.IsAnyValue)));
            HashSet<int> down = LinkTypeIds(store, (body.VerticalDownLinkTypes ?? new List<string>()).Concat(body.HorizontalLinkTypes ?? new List<string>()), allWhenEmpty: false);
            HashSet<int> up = LinkTypeIds(store, (body.VerticalUpLinkTypes ?? new List<string>()).Concat(body.HorizontalLinkTypes ?? new List<string>()), allWhenEmpty: false);
            bool inEffectivity = body.DynamicTreeObjectConfigurationOutputModes == (int)GetDynamicLinkedObjectsOutputMode.ObjectInEffectivity;

            var links = store.Links.Where(link => link.ParentId == version.Id && down.Contains(link.LinkTypeId)).Select(link => (Link: link, OtherId: link.ChildId, Direction: 0))
                .Concat(store.Links.Where(link => link.ChildId == version.Id && up.Contains(link.LinkTypeId)).Select(link => (Link: link, OtherId: link.ParentId, Direction: 1)))
                .OrderBy(item => item.Direction).ThenBy(item => item.Link.Order ?? int.MaxValue).ThenBy(item => item.Link.Id);
            var result = new List<GetDynamicLinkedObjectsOutputDto>();
            foreach ((LinkRecord link, int otherId, int direction) in links)
            {
                VersionRecord linked = store.Versions.FirstOrDefault(item => item.Id == otherId);
                if (linked == null || !filter.LinkPasses(link))
                {
                    continue;
                }

                List<VersionRecord> passed = filter.Passed(linked, inEffectivity);
                VersionRecord shown = passed.Count == 1 ? passed[0] : linked;
                result.Add(new GetDynamicLinkedObjectsOutputDto
                {
                    LinkId = link.Id,
                    LinkTypeId = link.LinkTypeId,
                    LinkDirection = direction,
                    LinkOrder = link.Order ?? 0,
                    LinkedVersionId = linked.Id,
                    MainId = shown.MainId,
                    TypeId = shown.TypeId,
                    StateId = shown.StateId,
                    Product = shown.Product ?? string.Empty,
                    AccessLevel = store.AccessLevelOf(shown, user),
                    LockId = shown.LockId,
                    Location = shown.Location ?? string.Empty,
                    PassedVersions = passed.Count,
                    VersionIds = string.Join(",", passed.Select(item => item.Id)),
                    Versions = string.Join(",", passed.Select(item => item.Version))
                });
            }

            return result;
        }
    }

    /// <summary>
    /// The structure below the version through links of the given types (all vertical ones when none given), depth
    /// first; each row a link with the versions of its child that pass the rule, below which the tree goes on. A version
    /// is expanded once, so every link is listed once.
    /// </summary>
    private static List<GetDynamicFullTreeOutputDto> GetDynamicFullTree(PlmStore store, HttpContext context, GetDynamicFullTreeInputDto body)
    {
        string user = PlmServer.UserName(context);
        lock (store.Sync)
        {
            VersionRecord root = store.VersionById(body.VersionId);
            var filter = new RuleFilter(store, user, body.RuleId, body.IsExactStructure, body.FinalProductId, (body.QuickParameterValues ?? new List<object>()).Select(ParseQuickValue));
            HashSet<int> linkTypes = LinkTypeIds(store, body.LinkTypeNames ?? new List<string>(), allWhenEmpty: true);
            bool inEffectivity = body.ObjectConfigurationOutputMode == (int)GetDynamicLinkedObjectsOutputMode.ObjectInEffectivity;

            var rows = new List<GetDynamicFullTreeOutputDto>();
            if (body.IncludeRootRow)
            {
                rows.Add(new GetDynamicFullTreeOutputDto
                {
                    MainId = root.MainId,
                    TypeId = root.TypeId,
                    Product = root.Product,
                    PassedVersionsCount = 1,
                    PassedVersionIds = root.Id.ToString(CultureInfo.InvariantCulture),
                    PassedVersionNumbers = root.Version,
                    LinkedVersionId = root.Id
                });
            }

            var expanded = new HashSet<int> { root.Id };
            void Expand(VersionRecord parent)
            {
                foreach (LinkRecord link in store.Links.Where(item => item.ParentId == parent.Id && linkTypes.Contains(item.LinkTypeId))
                             .OrderBy(item => item.Order ?? int.MaxValue).ThenBy(item => item.Id).ToList())
                {
                    VersionRecord child = store.Versions.FirstOrDefault(item => item.Id == link.ChildId);
                    if (child == null || !filter.LinkPasses(link))
                    {
                        continue;
                    }

                    List<VersionRecord> passed = filter.Passed(child, inEffectivity);
                    if (body.OnlyPassedVersions && passed.Count == 0)
                    {
                        continue;
                    }

                    VersionRecord shown = passed.Count == 1 ? passed[0] : child;
                    rows.Add(new GetDynamicFullTreeOutputDto
                    {
                        LinkId = link.Id,
                        MainId = shown.MainId,
                        ParentVersionId = parent.Id,
                        TypeId = shown.TypeId,
                        Product = shown.Product,
                        PassedVersionsCount = passed.Count,
                        PassedVersionIds = string.Join(",", passed.Select(item => item.Id)),
                        PassedVersionNumbers = string.Join(",", passed.Select(item => item.Version)),
                        LinkTypeId = link.LinkTypeId,
                        LinkedVersionId = child.Id,
                        LinkDirection = 0
                    });
                    foreach (VersionRecord next in passed.Where(item => expanded.Add(item.Id)))
                    {
                        Expand(next);
                    }
                }
            }

            Expand(root);
            return rows;
        }
    }

    /// <summary>
    /// The versions of the object (type and product) that pass the rule for the context end product; all of them
    /// without a rule.
    /// </summary>
    private static List<CheckObjectByEffRuleOutputDto> CheckObjectByEffRule(PlmStore store, HttpContext context, CheckObjectByEffRuleInputDto body)
    {
        string user = PlmServer.UserName(context);
        lock (store.Sync)
        {
            TypeRecord type = store.TypeByName(body.TypeName);
            List<VersionRecord> versions = store.Versions.Where(item => item.TypeId == type.Id && item.Product == body.Product).OrderBy(item => item.Id).ToList();
            if (versions.Count == 0)
            {
                throw PlmStore.NotFound($"Объект '{body.TypeName}' '{body.Product}' не найден");
            }

            var filter = new RuleFilter(store, user, body.RuleId, exact: false, body.ContextVersionId, (body.QuickParamValues ?? new List<object>()).Select(ParseQuickValue));
            return versions.GroupBy(item => item.MainId)
                .SelectMany(family => filter.HasRule ? filter.Passed(family.Last(), allVersions: true) : family.ToList())
                .Select(item => new CheckObjectByEffRuleOutputDto { VersionId = item.Id })
                .ToList();
        }
    }

    /// <summary>
    /// Ids of the link types named (by name or inverse name; names the store lacks are left out); with no names all
    /// vertical link types or none.
    /// </summary>
    private static HashSet<int> LinkTypeIds(PlmStore store, IEnumerable<string> names, bool allWhenEmpty)
    {
        var wanted = names.Where(item => !string.IsNullOrEmpty(item)).ToHashSet();
        if (wanted.Count == 0)
        {
            return allWhenEmpty ? store.LinkTypes.Where(item => item.IsVertical).Select(item => item.Id).ToHashSet() : new HashSet<int>();
        }

        return store.LinkTypes.Where(item => wanted.Contains(item.Name) || (item.InverseName != null && wanted.Contains(item.InverseName))).Select(item => item.Id).ToHashSet();
    }

    private record QuickValue(int Type, string Name, string Value, bool Any);

    /// <summary>
    /// A parameter value sent as an object {type, name, value, isAnyValue} or as an array [type, name, value, any 1/0].
    /// </summary>
    private static QuickValue ParseQuickValue(object item)
    {
        if (item is not JsonElement element)
        {
            throw PlmStore.BadRequest("Неверное значение параметра правила");
        }

        if (element.ValueKind == JsonValueKind.Array)
        {
            List<JsonElement> parts = element.EnumerateArray().ToList();
            if (parts.Count < 3)
            {
                throw PlmStore.BadRequest($"Неверное значение параметра правила {element}");
            }

            return new QuickValue(JsonInt(parts[0]), JsonText(parts[1]), JsonText(parts[2]), parts.Count > 3 && JsonBool(parts[3]));
        }

        if (element.ValueKind == JsonValueKind.Object)
        {
            JsonElement? Property(string name) =>
                element.EnumerateObject().Where(property => string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase)).Select(property => (JsonElement?)property.Value).FirstOrDefault();
            return new QuickValue(Property("type") is { } type ? JsonInt(type) : 0, Property("name") is { } name ? JsonText(name) : null,
                Property("value") is { } value ? JsonText(value) : null, Property("isAnyValue") is { } any && JsonBool(any));
        }

        throw PlmStore.BadRequest($"Неверное значение параметра правила {element}");
    }

    private static int JsonInt(JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.Number => element.GetInt32(),
        JsonValueKind.String when int.TryParse(element.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) => value,
        _ => throw PlmStore.BadRequest($"Неверный тип параметра правила {element}")
    };

    private static string JsonText(JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.Null or JsonValueKind.Undefined => null,
        JsonValueKind.String => element.GetString(),
        _ => element.GetRawText()
    };

    private static bool JsonBool(JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.True => true,
        JsonValueKind.Number => element.GetDouble() != 0,
        JsonValueKind.String => element.GetString() is "1" or "true" or "True",
        _ => false
    };

    /// <summary>
    /// Applies an effectivity rule with the caller's parameter values. A link passes when it is in the caller's current
    /// configuration and its effectivities hold for the rule's effectivity parameters (a link without effectivities for
    /// a parameter holds for every value). The versions of an object that pass are those the first component (by
    /// position) selects: the last version meeting all its conditions (every one if the component says so), which must
    /// hold for the effectivity parameters too. Without a rule, or in exact structure mode, a link gives the version it
    /// points to.
    /// </summary>
    private sealed class RuleFilter
    {
        private readonly PlmStore _store;
        private readonly string _user;
        private readonly EffRuleRecord _rule;
        private readonly bool _exact;
        private readonly int _finalProductId;
        private readonly List<QuickValue> _quick;

        public RuleFilter(PlmStore store, string user, int ruleId, bool exact, int finalProductId, IEnumerable<QuickValue> quick)
        {
            _store = store;
            _user = user;
            _rule = ruleId > 0 ? RuleById(store, ruleId) : null;
            _exact = exact;
            _finalProductId = finalProductId;
            _quick = quick.ToList();
            if (finalProductId != 0)
            {
                store.VersionById(finalProductId);
            }
        }

        public bool HasRule => _rule != null;

        public bool LinkPasses(LinkRecord link) =>
            _store.LinkInCurrentConfig(link, _user)
            && EffectivitiesHold(_store.Effectivities.Where(item => item.LinkId == link.Id && ForProduct(item.VersionId)).ToList());

        public List<VersionRecord> Passed(VersionRecord linked, bool allVersions)
        {
            if (_rule == null || _exact)
            {
                return new List<VersionRecord> { linked };
            }

            List<VersionRecord> candidates = allVersions
                ? _store.Versions.Where(item => item.MainId == linked.MainId).OrderBy(item => item.Id).ToList()
                : new List<VersionRecord> { linked };

            List<EffRuleComponentRecord> components = _rule.Components.OrderBy(item => item.Position).ToList();
            if (components.Count == 0)
            {
                // A rule without components selects by its own parameters.
                components.Add(new EffRuleComponentRecord
                {
                    Params = _rule.Params.Where(item => item.ParamType != 3)
                        .Select(item => new EffComponentParamRecord { ParamType = item.ParamType, ParamName = item.ParamName, ValueType = item.ValueType }).ToList()
                });
            }

            foreach (EffRuleComponentRecord component in components)
            {
                List<VersionRecord> passing = candidates.Where(version => component.Params.All(condition => Meets(version, condition))).ToList();
                if (passing.Count > 0)
                {
                    return component.AllVersions ? passing : new List<VersionRecord> { passing[^1] };
                }
            }

            return new List<VersionRecord>();
        }

        private bool ForProduct(int productId) => _finalProductId == 0 || productId == 0 || productId == _finalProductId;

        /// <summary>
        /// Whether the effectivities hold for every effectivity parameter of the rule that has a value.
        /// </summary>
        private bool EffectivitiesHold(List<EffectivityRecord> effectivities)
        {
            if (_rule == null || effectivities.Count == 0)
            {
                return true;
            }

            foreach (EffRuleParamRecord param in _rule.Params.Where(item => item.ParamType == 3))
            {
                (string value, bool any) = Resolve(param.ParamType, param.ParamName, null);
                if (any || string.IsNullOrEmpty(value))
                {
                    continue;
                }

                var specs = effectivities.SelectMany(eff => eff.Values)
                    .Where(item => !string.IsNullOrEmpty(item.Value) && (string.IsNullOrEmpty(param.ParamName) || string.Equals(item.Key, param.ParamName, StringComparison.OrdinalIgnoreCase)))
                    .Select(item => item.Value).ToList();
                if (specs.Count > 0 && !specs.Any(spec => InSpec(value, spec)))
                {
                    return false;
                }
            }

            return true;
        }

        private bool Meets(VersionRecord version, EffComponentParamRecord condition)
        {
            (string value, bool any) = Resolve(condition.ParamType, condition.ParamName, condition);
            if (any || (!condition.IsNoValue && string.IsNullOrEmpty(value)))
            {
                return true;
            }

            switch (condition.ParamType)
            {
                case 0:
                    if (string.IsNullOrEmpty(value))
                    {
                        return false;
                    }

                    StateRecord state = _store.States.FirstOrDefault(item => item.Id == version.StateId);
                    return value == version.StateId.ToString(CultureInfo.InvariantCulture) || (state != null && InSpec(state.Name, value));
                case 1:
                    if (!_store.AttributesOfType(version.TypeId).Any(item => string.Equals(item.Name, condition.ParamName, StringComparison.OrdinalIgnoreCase)))
                    {
                        return true;
                    }

                    string actual = version.Attributes.FirstOrDefault(item => string.Equals(item.Key, condition.ParamName, StringComparison.OrdinalIgnoreCase)).Value?.Value;
                    return condition.IsNoValue && string.IsNullOrEmpty(value) ? string.IsNullOrEmpty(actual) : !string.IsNullOrEmpty(actual) && InSpec(actual, value);
                default:
                    return true;
            }
        }

        /// <summary>
        /// The value of a parameter: the caller's (matched by type, and by name when the caller names it), else the
        /// component's, else the rule's default (the current date for a date whose default is "current").
        /// </summary>
        private (string Value, bool Any) Resolve(int type, string name, EffComponentParamRecord component)
        {
            QuickValue quick = _quick.FirstOrDefault(item => item.Type == type && (string.IsNullOrEmpty(item.Name) || string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)));
            if (quick != null)
            {
                return (quick.Value, quick.Any);
            }

            if (component != null)
            {
                if (component.IsAnyValue)
                {
                    return (null, true);
                }

                if (component.IsNoValue)
                {
                    return (null, false);
                }

                if (!string.IsNullOrEmpty(component.ParamValue))
                {
                    return (component.ParamValue, false);
                }
            }

            EffRuleParamRecord param = _rule.Params.FirstOrDefault(item => item.ParamType == type && string.Equals(item.ParamName ?? string.Empty, name ?? string.Empty, StringComparison.OrdinalIgnoreCase));
            if (param == null)
            {
                return (null, false);
            }

            if (param.ValueType == (int)GetEffRuleComponentParamOutputMode.DateTime && param.DefaultValueType == (int)GetEffRuleComponentParamOutputMode.DateTimeCurrent)
            {
                return (DateTime.Now.ToString("d", CultureInfo.GetCultureInfo("ru-RU")), false);
            }

            return (param.DefaultValue, false);
        }

        /// <summary>
        /// Whether the value is one of a list of values and ranges ("a..b", open ends allowed) separated by ',' or ';'.
        /// </summary>
        private static bool InSpec(string value, string spec)
        {
            foreach (string item in spec.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int range = item.IndexOf("..", StringComparison.Ordinal);
                if (range < 0)
                {
                    if (OrgStructureEndpoints.Compare(value, item) == 0)
                    {
                        return true;
                    }

                    continue;
                }

                string from = item[..range].Trim();
                string to = item[(range + 2)..].Trim();
                if ((from.Length == 0 || OrgStructureEndpoints.Compare(value, from) >= 0) && (to.Length == 0 || OrgStructureEndpoints.Compare(value, to) <= 0))
                {
                    return true;
                }
            }

            return false;
        }
    }

    #endregion

    #region ObjectConfiguration

    private static void MapObjectConfiguration(RouteGroupBuilder group)
    {
        group.MapGet("/is-use-current-config", (PlmStore store, HttpContext context) =>
        {
            lock (store.Sync)
            {
                return store.CurrentConfigOf(PlmServer.UserName(context)).UseCurrentConfig;
            }
        });
        group.MapPost("/use-current-config", (PlmStore store, HttpContext context, UseCurrentConfigInputDto body) =>
        {
            lock (store.Sync)
            {
                store.CurrentConfigOf(PlmServer.UserName(context)).UseCurrentConfig = body.UseCurrentConfig;
            }

            return Results.Ok();
        });
        group.MapGet("/get-variants-for-link", (PlmStore store, int linkId) =>
        {
            // The link itself may be gone already: its memberships are still answered.
            lock (store.Sync)
            {
                return store.VariantMembers.Where(item => item.LinkId == linkId)
                    .Select(item => store.ChangeVariants.FirstOrDefault(variant => variant.Id == item.VariantId)).Where(item => item != null)
                    .Select(variant => (Variant: variant, Group: store.ChangeGroups.FirstOrDefault(item => item.Id == variant.GroupId))).Where(item => item.Group != null)
                    .Select(item => new GetVariantsForLinkOutputDto
                    {
                        GroupId = item.Group.Id,
                        GroupName = item.Group.Name,
                        VarianId = item.Variant.Id,
                        VariantName = item.Variant.Name,
                        VersionId = item.Group.VersionId
                    }).ToList();
            }
        });
        group.MapPost("/new-change-group-2", (PlmStore store, NewChangeGroup2InputDto body) =>
        {
            lock (store.Sync)
            {
                store.VersionById(body.VersionId);
                CheckGroupType(body.GroupType);
                string name = RequiredName(body.ChangeGroupName, "группы изменений");
                if (store.ChangeGroups.Any(item => item.VersionId == body.VersionId && item.Name == name))
                {
                    throw PlmStore.BadRequest($"У объекта {body.VersionId} уже есть группа изменений '{name}'");
                }

                var changeGroup = new ChangeGroupRecord { Id = store.NextConfigurationId(), VersionId = body.VersionId, Name = name, GroupType = body.GroupType };
                store.ChangeGroups.Add(changeGroup);
                return changeGroup.Id;
            }
        });
        group.MapPut("/up-change-group-2", (PlmStore store, UpChangeGroup2InputDto body) =>
        {
            lock (store.Sync)
            {
                ChangeGroupRecord changeGroup = store.ChangeGroupById(body.ChangeGroupId);
                if (body.Delete)
                {
                    store.RemoveChangeGroup(changeGroup);
                    return Results.Ok();
                }

                CheckGroupType(body.GroupType);
                string name = RequiredName(body.NewName, "группы изменений");
                if (store.ChangeGroups.Any(item => item.Id != changeGroup.Id && item.VersionId == changeGroup.VersionId && item.Name == name))
                {
                    throw PlmStore.BadRequest($"У объекта {changeGroup.VersionId} уже есть группа изменений '{name}'");
                }

                changeGroup.Name = name;
                changeGroup.GroupType = body.GroupType;
            }

            return Results.Ok();
        });
        group.MapPost("/new-change-variant-2", (PlmStore store, NewChangeVariant2InputDto body) =>
        {
            lock (store.Sync)
            {
                ChangeGroupRecord changeGroup = store.ChangeGroupById(body.ChangeGroupId);
                string name = RequiredName(body.ChangeVariantName, "варианта изменений");
                if (store.ChangeVariants.Any(item => item.GroupId == changeGroup.Id && item.Name == name))
                {
                    throw PlmStore.BadRequest($"В группе изменений {changeGroup.Id} уже есть вариант '{name}'");
                }

                var variant = new ChangeVariantRecord { Id = store.NextConfigurationId(), GroupId = changeGroup.Id, Name = name };
                store.ChangeVariants.Add(variant);
                SetBasic(store, variant, body.IsBasic);
                return variant.Id;
            }
        });
        group.MapPut("/up-change-variant", (PlmStore store, UpChangeVariantInputDto body) =>
        {
            lock (store.Sync)
            {
                ChangeVariantRecord variant = store.ChangeVariantById(body.ChangeVariantId);
                if (body.Delete)
                {
                    store.RemoveChangeVariant(variant);
                    return Results.Ok();
                }

                string name = RequiredName(body.NewName, "варианта изменений");
                if (store.ChangeVariants.Any(item => item.Id != variant.Id && item.GroupId == variant.GroupId && item.Name == name))
                {
                    throw PlmStore.BadRequest($"В группе изменений {variant.GroupId} уже есть вариант '{name}'");
                }

                variant.Name = name;
                SetBasic(store, variant, body.IsBasic);
            }

            return Results.Ok();
        });
        group.MapPost("/add-member-to-change-variant", (PlmStore store, AddMemberToChangeVariantInputDto body) =>
        {
            lock (store.Sync)
            {
                store.ChangeVariantById(body.ChangeVariantId);
                store.LinkById(body.LinkId);
                if (!store.VariantMembers.Any(item => item.VariantId == body.ChangeVariantId && item.LinkId == body.LinkId))
                {
                    store.VariantMembers.Add(new VariantMemberRecord { VariantId = body.ChangeVariantId, LinkId = body.LinkId });
                }
            }

            return Results.Ok();
        });
        group.MapDelete("/cut-member-from-change-variant", (PlmStore store, [FromBody] CutMemberFromChangeVariantInputDto body) =>
        {
            lock (store.Sync)
            {
                store.ChangeVariantById(body.ChangeVariantId);
                if (store.VariantMembers.RemoveAll(item => item.VariantId == body.ChangeVariantId && item.LinkId == body.LinkId) == 0)
                {
                    throw PlmStore.NotFound($"Связь {body.LinkId} не входит в вариант изменений {body.ChangeVariantId}");
                }
            }

            return Results.Ok();
        });
    }

    private static void CheckGroupType(int groupType)
    {
        if (groupType is < 0 or > 2)
        {
            throw PlmStore.BadRequest($"Неизвестный тип группы изменений {groupType}");
        }
    }

    private static string RequiredName(string name, string what) =>
        string.IsNullOrWhiteSpace(name) ? throw PlmStore.BadRequest($"Не задано имя {what}") : name.Trim();

    /// <summary>
    /// A group has at most one basic variant: making one basic makes the others not.
    /// </summary>
    private static void SetBasic(PlmStore store, ChangeVariantRecord variant, bool isBasic)
    {
        if (isBasic)
        {
            store.ChangeVariants.Where(item => item.GroupId == variant.GroupId).ToList().ForEach(item => item.IsBasic = false);
        }

        variant.IsBasic = isBasic;
    }

    #endregion
}
