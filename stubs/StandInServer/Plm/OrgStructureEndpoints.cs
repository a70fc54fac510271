// Stand-in for the PLM server's web API: the OrgStructure, ObjectPrivileges, ObjectSearch, BoReference and SecondaryView
// areas (groups made inside), answered from the in-memory store.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;

namespace StandInServer.Plm;

/// <summary>
/// Maps HTTP routes onto handlers that read and change the in-memory PlmStore, and every handler
/// holds store.Sync while it touches the store. The organisation-structure and privilege routes
/// translate between request subject types and store owner types through OwnerTypeBySubjectType,
/// and grants check every item before changing any record. The search route parses an XML scheme
/// into one predicate per FilterStep, joins their results by union or intersection, and then drops
/// versions the caller cannot read. The remaining routes render a version's business object as an
/// XML string, create or reuse a version's c3d secondary view, and keep per-session model lists.
/// Bad input ends in exceptions built by PlmStore.BadRequest, PlmStore.NotFound or
/// StandInException, each carrying a status code.
/// </summary>
public static class OrgStructureEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        MapOrgStructure(api.MapGroup("/OrgStructure"));
        MapObjectPrivileges(api.MapGroup("/ObjectPrivileges"));
        api.MapGroup("/ObjectSearch").MapPost("/find-objects-in-context-2", FindObjectsInContext);
        api.MapGroup("/BoReference").MapGet("/preview-bo-object-for-version", PreviewBoObject);
        MapSecondaryView(api.MapGroup("/SecondaryView"));
    }

    private static void MapOrgStructure(RouteGroupBuilder group)
    {
        group.MapGet("/posts", (PlmStore store) =>
        {
            lock (store.Sync)
            {
                return store.Posts.Select(item => new PostDto { Id = item.Id, SsoGuid = item.SsoGuid ?? string.Empty }).ToList();
            }
        });
        group.MapGet("/units", (PlmStore store) =>
        {
            lock (store.Sync)
            {
                return store.Units.Select(item => new UnitDto { Id = item.Id, SsoGuid = item.SsoGuid ?? string.Empty }).ToList();
            }
        });
        group.MapPost("/users-by-sso-guids", (PlmStore store, GetObjectsBySsoRequestDto body) =>
        {
            var guids = SsoGuids(body).Select(item => Guid.TryParse(item, out Guid guid) ? guid : Guid.Empty).Where(item => item != Guid.Empty).ToHashSet();
            lock (store.Sync)
            {
                return store.Users.Where(item => guids.Contains(item.SsoGuid)).Select(item => new UserDto { Id = item.Id, SsoGuid = item.SsoGuid }).ToList();
            }
        });
        group.MapPost("/posts-by-sso-guids", (PlmStore store, GetObjectsBySsoRequestDto body) =>
        {
            var guids = SsoGuids(body).ToHashSet(StringComparer.OrdinalIgnoreCase);
            lock (store.Sync)
            {
                return store.Posts.Where(item => item.SsoGuid != null && guids.Contains(item.SsoGuid))
                    .Select(item => new PostDto { Id = item.Id, SsoGuid = item.SsoGuid }).ToList();
            }
        });
        group.MapPost("/units-by-sso-guids", (PlmStore store, GetObjectsBySsoRequestDto body) =>
        {
            var guids = SsoGuids(body).ToHashSet(StringComparer.OrdinalIgnoreCase);
            lock (store.Sync)
            {
                return store.Units.Where(item => item.SsoGuid != null && guids.Contains(item.SsoGuid))
                    .Select(item => new UnitDto { Id = item.Id, SsoGuid = item.SsoGuid }).ToList();
            }
        });
    }

    private static IEnumerable<string> SsoGuids(GetObjectsBySsoRequestDto body) =>
        (body?.SsoGuids ?? new List<string>()).Where(item => !string.IsNullOrWhiteSpace(item)).Select(item => item.Trim());

    /// <summary>
    /// Subject types of the privileges calls (0 user, 1 post, 2 unit) against the owner types of the store.
    /// </summary>
    private static readonly Dictionary<int, int> OwnerTypeBySubjectType = new() { [0] = 8, [1] = 2, [2] = 1 };

    private static void MapObjectPrivileges(RouteGroupBuilder group)
    {
        group.MapGet("/get-info-about-versions-privileges-2", (PlmStore store, string versionIds) =>
        {
            List<int> ids = ParseIds(versionIds, "versionIds");
            lock (store.Sync)
            {
                ids.ForEach(id => store.VersionById(id));
                var subjectTypes = OwnerTypeBySubjectType.ToDictionary(item => item.Value, item => item.Key);
                return ids.SelectMany(id => store.Privileges.Where(item => item.VersionId == id))
                    .Where(item => subjectTypes.ContainsKey(item.OwnerType))
                    .Select(item => new GetInfoAboutVersionsPrivileges2OutputDto { Type = subjectTypes[item.OwnerType], Id = item.OwnerId, AccessLevel = item.AccessLevel })
                    .ToList();
            }
        });
        group.MapPost("/grant-rights-for-objects-2", (PlmStore store, GrantRightsForObjects2InputDto body) =>
        {
            List<GrantRightsItemDto> items = body?.Objects ?? new List<GrantRightsItemDto>();
            lock (store.Sync)
            {
                // Everything is checked before anything changes, so a bad item grants nothing.
                foreach (GrantRightsItemDto item in items)
                {
                    store.VersionById(item.VersionId);
                    if (!OwnerTypeBySubjectType.ContainsKey(item.SubjectType))
                    {
                        throw PlmStore.BadRequest($"Неизвестный тип субъекта {item.SubjectType}");
                    }

                    if (item.Access is < 0 or > 3)
                    {
                        throw PlmStore.BadRequest($"Неизвестный режим доступа {item.Access}");
                    }

                    bool known = item.SubjectType switch
                    {
                        0 => store.Users.Any(user => user.Id == item.SubjectId),
                        1 => store.Posts.Any(post => post.Id == item.SubjectId),
                        _ => store.Units.Any(unit => unit.Id == item.SubjectId)
                    };
                    if (!known)
                    {
                        throw PlmStore.NotFound($"Субъект {item.SubjectId} типа {item.SubjectType} не найден");
                    }
                }

                foreach (GrantRightsItemDto item in items)
                {
                    int ownerType = OwnerTypeBySubjectType[item.SubjectType];
                    PrivilegeRecord record = store.Privileges.FirstOrDefault(right => right.VersionId == item.VersionId && right.OwnerType == ownerType && right.OwnerId == item.SubjectId);
                    if (record == null)
                    {
                        record = new PrivilegeRecord { VersionId = item.VersionId, OwnerType = ownerType, OwnerId = item.SubjectId };
                        store.Privileges.Add(record);
                    }

                    record.AccessLevel = item.Access;
                }
            }

            return Results.Ok();
        });
    }

    private static List<int> ParseIds(string csv, string name)
    {
        var ids = new List<int>();
        foreach (string part in (csv ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            if (!int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
            {
                throw PlmStore.BadRequest($"Неверный идентификатор '{part}' в {name}");
            }

            ids.Add(id);
        }

        if (ids.Count == 0)
        {
            throw PlmStore.BadRequest($"Не заданы идентификаторы {name}");
        }

        return ids;
    }

    /// <summary>
    /// Searches the versions by an XML scheme: FIND (findLastVersion="1" keeps the last version of each object) with
    /// filter steps, each holding TypeList/Type[@name], AttrList/Attribute[@AttrName, @AttrValue = "name op 'value'"]
    /// and ObjName[@mask] (* and % any text, ? one character). Steps are joined as the result step says (union by
    /// default, "intersect" keeps what all steps find). A context (version ids separated by commas) limits the search
    /// to those versions and their structure. Versions the caller may not read are not found.
    /// </summary>
    private static List<FindObjectsInContext2OutputDto> FindObjectsInContext(PlmStore store, HttpContext context, FindObjectsInContext2InputDto body)
    {
        XElement find;
        try
        {
            find = XDocument.Parse(body?.SchemeSearch ?? string.Empty).Root;
        }
        catch (XmlException e)
        {
            throw new StandInException(400, "Неверная схема поиска", e.Message);
        }

        if (find == null || !string.Equals(find.Name.LocalName, "FIND", StringComparison.OrdinalIgnoreCase))
        {
            throw PlmStore.BadRequest("Схема поиска должна начинаться с элемента FIND");
        }

        string user = PlmServer.UserName(context);
        lock (store.Sync)
        {
            IEnumerable<VersionRecord> scope = store.Versions;
            if (!string.IsNullOrWhiteSpace(body.Context))
            {
                scope = Structure(store, ParseIds(body.Context, "context"));
            }

            List<VersionRecord> versions = scope.ToList();
            if ((string)find.Attribute("findLastVersion") == "1")
            {
                versions = versions.GroupBy(item => item.MainId).Select(family => family.OrderBy(item => item.Id).Last()).ToList();
            }

            List<XElement> steps = find.Descendants().Where(item => item.Name.LocalName == "FilterStep").ToList();
            if (steps.Count == 0)
            {
                throw PlmStore.BadRequest("В схеме поиска нет шагов FilterStep");
            }

            bool intersect = find.Descendants().Where(item => item.Name.LocalName == "ResultStep")
                .Any(item => string.Equals((string)item.Attribute("AllResult"), "intersect", StringComparison.OrdinalIgnoreCase));
            HashSet<VersionRecord> found = null;
            foreach (XElement step in steps)
            {
                List<VersionRecord> stepFound = versions.Where(StepFilter(store, step)).ToList();
                if (found == null)
                {
                    found = stepFound.ToHashSet();
                }
                else if (intersect)
                {
                    found.IntersectWith(stepFound);
                }
                else
                {
                    found.UnionWith(stepFound);
                }
            }

            return versions.Where(found.Contains)
                .Select(item => (Version: item, Access: store.AccessLevelOf(item, user)))
                .Where(item => item.Access > 0)
                .Select(item => new FindObjectsInContext2OutputDto
                {
                    IdType = item.Version.TypeId,
                    IdState = item.Version.StateId,
                    IdVersion = item.Version.Id,
                    Product = item.Version.Product ?? string.Empty,
                    AccessLevel = item.Access,
                    IdLock = item.Version.LockId,
                    Version = item.Version.Version ?? string.Empty
                })
                .ToList();
        }
    }

    /// <summary>
    /// The versions and all versions below them through links.
    /// </summary>
    private static List<VersionRecord> Structure(PlmStore store, List<int> rootIds)
    {
        var seen = new HashSet<int>();
        var pending = new Stack<int>(rootIds.Select(id => store.VersionById(id).Id));
        while (pending.Count > 0)
        {
            int id = pending.Pop();
            if (!seen.Add(id))
            {
                continue;
            }

            foreach (LinkRecord link in store.Links.Where(item => item.ParentId == id))
            {
                pending.Push(link.ChildId);
            }
        }

        return store.Versions.Where(item => seen.Contains(item.Id)).ToList();
    }

    private static Func<VersionRecord, bool> StepFilter(PlmStore store, XElement step)
    {
        var typeIds = new HashSet<int>();
        var typeNames = step.Descendants().Where(item => item.Name.LocalName == "Type").Select(item => (string)item.Attribute("name")).Where(item => !string.IsNullOrEmpty(item)).ToList();
        typeNames.ForEach(name => typeIds.Add(store.TypeByName(name).Id));

        var conditions = new List<Func<VersionRecord, bool>>();
        foreach (XElement attribute in step.Descendants().Where(item => item.Name.LocalName == "Attribute"))
        {
            string name = (string)attribute.Attribute("AttrName");
            if (string.IsNullOrEmpty(name))
            {
                throw PlmStore.BadRequest("У условия Attribute нет AttrName");
            }

            store.AttributeByName(name);
            conditions.Add(AttributeCondition(name, (string)attribute.Attribute("AttrValue") ?? string.Empty));
        }

        string mask = step.Descendants().Where(item => item.Name.LocalName == "ObjName").Select(item => (string)item.Attribute("mask")).FirstOrDefault(item => !string.IsNullOrEmpty(item));
        if (mask != null)
        {
            Regex regex = MaskRegex(mask);
            conditions.Add(version => version.Product != null && regex.IsMatch(version.Product));
        }

        return version => (typeIds.Count == 0 || typeIds.Contains(version.TypeId)) && conditions.All(condition => condition(version));
    }

    /// <summary>
    /// A condition "name op 'value'" (op one of =, &lt;&gt;, !=, &lt;, &gt;, &lt;=, &gt;=, like) on the version's
    /// attribute; a bare value means equality.
    /// </summary>
    private static Func<VersionRecord, bool> AttributeCondition(string name, string expression)
    {
        string text = expression.Trim();
        if (text.StartsWith(name, StringComparison.OrdinalIgnoreCase))
        {
            text = text[name.Length..].Trim();
        }

        Match match = Regex.Match(text, @"^(<=|>=|<>|!=|=|<|>|like\b|not\s+like\b)?\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        string op = match.Groups[1].Success && match.Groups[1].Length > 0 ? Regex.Replace(match.Groups[1].Value.ToLowerInvariant(), @"\s+", " ") : "=";
        string value = match.Groups[2].Value.Trim();
        if (value.Length >= 2 && value[0] == '\'' && value[^1] == '\'')
        {
            value = value[1..^1].Replace("''", "'");
        }

        Regex like = op.EndsWith("like") ? MaskRegex(value.Replace('_', '?')) : null;
        return version =>
        {
            string actual = version.Attributes.TryGetValue(name, out AttributeValue attribute) ? attribute?.Value : null;
            if (like != null)
            {
                bool matches = actual != null && like.IsMatch(actual);
                return op == "like" ? matches : !matches;
            }

            if (actual == null)
            {
                return op is "<>" or "!=" && value.Length > 0;
            }

            int compare = Compare(actual, value);
            return op switch
            {
                "=" => compare == 0,
                "<>" or "!=" => compare != 0,
                "<" => compare < 0,
                ">" => compare > 0,
                "<=" => compare <= 0,
                _ => compare >= 0
            };
        };
    }

    /// <summary>
    /// Compares as numbers or dates when both values are such, otherwise as text ignoring case.
    /// </summary>
    internal static int Compare(string left, string right)
    {
        if (TryNumber(left, out double a) && TryNumber(right, out double b))
        {
            return a.CompareTo(b);
        }

        if (TryDate(left, out DateTime c) && TryDate(right, out DateTime d))
        {
            return c.CompareTo(d);
        }

        return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
    }

    private static bool TryNumber(string text, out double value) =>
        double.TryParse(text?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    private static bool TryDate(string text, out DateTime value) =>
        DateTime.TryParse(text, CultureInfo.GetCultureInfo("ru-RU"), DateTimeStyles.None, out value)
        || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);

    private static Regex MaskRegex(string mask)
    {
        var pattern = new StringBuilder("^");
        foreach (char c in mask)
        {
            pattern.Append(c switch
            {
                '*' or '%' => ".*",
                '?' => ".",
                _ => Regex.Escape(c.ToString())
            });
        }

        return new Regex(pattern.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    /// <summary>
    /// The external business object of a version as XML (sent as a JSON string): its type, location, product, version,
    /// state and attributes. The version must be bound to the object the type name and location name.
    /// </summary>
    private static IResult PreviewBoObject(PlmStore store, string typeName, string location, int versionId)
    {
        lock (store.Sync)
        {
            VersionRecord version = store.VersionById(versionId);
            TypeRecord type = store.TypeByName(typeName);
            if (version.TypeId != type.Id)
            {
                throw PlmStore.BadRequest($"Объект {versionId} не относится к типу '{typeName}'");
            }

            if (string.IsNullOrEmpty(version.Location) || version.Location != location)
            {
                throw PlmStore.NotFound($"Бизнес-объект '{location}' объекта {versionId} не найден");
            }

            var xml = new XElement("BoObject",
                new XAttribute("type", type.Name),
                new XAttribute("location", version.Location),
                new XAttribute("versionId", version.Id),
                new XElement("Product", version.Product ?? string.Empty),
                new XElement("Version", version.Version ?? string.Empty),
                new XElement("State", store.States.FirstOrDefault(item => item.Id == version.StateId)?.Name ?? string.Empty),
                new XElement("Attributes", version.Attributes.Select(item => new XElement("Attribute", new XAttribute("name", item.Key), new XAttribute("value", item.Value?.Value ?? string.Empty)))));
            return Results.Json(xml.ToString());
        }
    }

    private static void MapSecondaryView(RouteGroupBuilder group)
    {
        group.MapGet("/file", SecondaryViewFile);
        group.MapPost("/update-c3d-session", (PlmStore store, HttpContext context, ILoggerFactory loggers, C3dSessionInputDto body) =>
        {
            string uuid = SessionId(body);
            List<string> models = body.Models ?? new List<string>();
            lock (store.Sync)
            {
                models.ForEach(model => ModelVersion(store, model));
                C3dSessionRecord session = store.C3dSessions.FirstOrDefault(item => item.Uuid == uuid);
                if (session == null)
                {
                    session = new C3dSessionRecord { Uuid = uuid };
                    store.C3dSessions.Add(session);
                }

                List<string> before = session.Models;
                session.UserName = PlmServer.UserName(context);
                session.Models = body.WithCleaning ? models.Distinct().ToList() : session.Models.Union(models).ToList();
                session.Updated = DateTime.Now;
                loggers.CreateLogger("StandInServer.C3dSessions").LogInformation("C3D session {Uuid} of {User} {Change}: [{Before}] -> [{After}]",
                    uuid, session.UserName, before.Count == 0 ? "opened" : "replaced", string.Join(", ", before), string.Join(", ", session.Models));
            }

            return Results.Ok();
        });
        group.MapDelete("/delete-c3d-session", (PlmStore store, ILoggerFactory loggers, [FromBody] C3dSessionInputDto body) =>
        {
            string uuid = SessionId(body);
            lock (store.Sync)
            {
                C3dSessionRecord session = store.C3dSessions.FirstOrDefault(item => item.Uuid == uuid) ?? throw PlmStore.NotFound($"Сеанс просмотра {uuid} не найден");
                store.C3dSessions.Remove(session);
                loggers.CreateLogger("StandInServer.C3dSessions").LogInformation("C3D session {Uuid} of {User} deleted: [{Before}] -> []", uuid, session.UserName, string.Join(", ", session.Models));
            }

            return Results.Ok();
        });
    }

    /// <summary>
    /// Makes the 3D view of the version from its first file unless it has one and regenerate is false; answers the
    /// view's file name as text.
    /// </summary>
    private static IResult SecondaryViewFile(PlmStore store, HttpContext context, int versionId, bool regenerate)
    {
        string userName = PlmServer.UserName(context);
        lock (store.Sync)
        {
            VersionRecord version = store.VersionById(versionId);
            if (store.AccessLevelOf(version, userName) == 0)
            {
                throw new StandInException(403, $"Нет доступа к объекту {versionId}");
            }

            SecondaryViewRecord view = store.SecondaryViews.Where(item => item.VersionId == versionId && item.ParentId == 0 && item.FileExtension == "c3d").OrderBy(item => item.Number).LastOrDefault();
            if (view == null || regenerate)
            {
                FileRecord file = version.Files.FirstOrDefault() ?? throw PlmStore.NotFound($"У объекта {versionId} нет файла для построения вторичного представления");
                UserRecord user = store.UserByName(userName);
                view = new SecondaryViewRecord
                {
                    Id = store.NextConfigurationId(),
                    VersionId = versionId,
                    Number = store.SecondaryViews.Where(item => item.VersionId == versionId).Select(item => item.Number).DefaultIfEmpty(0).Max() + 1,
                    CreatorId = user?.Id ?? 0,
                    CreatorName = user?.Name ?? userName,
                    FileExtension = "c3d",
                    Data = file.Data.ToArray()
                };
                store.SecondaryViews.Add(view);
            }

            return Results.Text($"{versionId}.{view.FileExtension}");
        }
    }

    private static string SessionId(C3dSessionInputDto body)
    {
        string uuid = body?.Uuid?.Trim();
        if (string.IsNullOrEmpty(uuid) || !Guid.TryParse(uuid, out Guid guid))
        {
            throw PlmStore.BadRequest($"Неверный идентификатор сеанса '{uuid}'");
        }

        return guid.ToString();
    }

    /// <summary>
    /// The version a model address local://&lt;base64 of the database name&gt;/&lt;version id&gt;.c3d names.
    /// </summary>
    private static VersionRecord ModelVersion(PlmStore store, string model)
    {
        Match match = Regex.Match(model ?? string.Empty, @"^local://([^/]+)/(\d+)\.c3d$", RegexOptions.IgnoreCase);
        string database = null;
        if (match.Success)
        {
            try
            {
                database = Encoding.UTF8.GetString(Convert.FromBase64String(match.Groups[1].Value));
            }
            catch (FormatException)
            {
            }
        }

        if (database == null)
        {
            throw PlmStore.BadRequest($"Неверный адрес модели '{model}'");
        }

        if (!string.Equals(database, store.DatabaseName, StringComparison.OrdinalIgnoreCase))
        {
            throw PlmStore.NotFound($"База данных '{database}' не найдена");
        }

        return store.VersionById(int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
    }
}
