// Stand-in for the PLM server's web API: the ObjectInfo area (what is known about versions, links, link entries,
// attribute values, files, checkouts and states), read from the in-memory store.
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;

namespace StandInServer.Plm;

public static class ObjectInfoEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        // Properties of versions, each once however often it is asked for; ids not in the store are left out (callers skip what
        // does not come back).
        api.MapGet("/get-prop-objects", (PlmStore store, HttpContext context, string ids = null, int mode = 0) =>
        {
            lock (store.Sync)
            {
                string user = PlmServer.UserName(context);
                return ParseIds(ids, "ids").Distinct().Select(id => store.Versions.FirstOrDefault(item => item.Id == id)).Where(item => item != null)
                    .Select(version => new GetPropObjects2OutputDto
                    {
                        IdVersion = version.Id,
                        IdType = version.TypeId,
                        IdState = version.StateId,
                        MainId = version.MainId,
                        Product = version.Product,
                        Version = version.Version ?? string.Empty,
                        AccessLevel = store.AccessLevelOf(version, user),
                        IdLock = version.LockId,
                        Location = version.Location ?? string.Empty,
                    }).ToList();
            }
        });

        // The versions of the object with the type and key; empty when there is no such object.
        api.MapGet("/check-unique-name", (PlmStore store, string typeName = null, string productName = null) =>
        {
            lock (store.Sync)
            {
                return VersionsOf(store, typeName, productName).Select(item => new CheckUniqueNameOutputDto { IdVersion = item.Id }).ToList();
            }
        });

        // The same for several objects: one group per type-key pair, in input order.
        api.MapPost("/check-unique-names", (PlmStore store, CheckUniqueNamesInputDto body) =>
        {
            lock (store.Sync)
            {
                return (body?.ObjectsData ?? new List<ObjectData>()).Select(item => new ObjectUniqueNamesGroupDto
                {
                    TypeName = item.TypeName,
                    ProductName = item.ProductName,
                    ObjectVersions = VersionsOf(store, item.TypeName, item.ProductName).Select(version => new CheckUniqueNameOutputDto { IdVersion = version.Id }).ToList(),
                }).ToList();
            }
        });

        // Who created the versions and when; ids not in the store are left out.
        api.MapPost("/get-info-about-owner", (PlmStore store, GetInfoAboutOwnerInputDto body) =>
        {
            lock (store.Sync)
            {
                return (body?.IdsVersion ?? new List<int>()).Select(id => store.Versions.FirstOrDefault(item => item.Id == id)).Where(item => item != null)
                    .Select(version => new GetInfoAboutOwnerOutputDto
                    {
                        IdVersion = version.Id,
                        Name = version.Author ?? string.Empty,
                        FullName = FullName(store, version.Author),
                        Created = version.Created,
                    }).ToList();
            }
        });

        // One version, found by id or by type, key and version number; what comes back depends on the mode.
        api.MapGet("/get-info-about-version", (PlmStore store, HttpContext context, string typeName = null, string productName = null, string versionNumber = null,
            int versionId = 0, int mode = 0) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = ResolveVersion(store, typeName, productName, versionNumber, versionId);
                return mode switch
                {
                    3 => Results.Ok(AttributeValues(store, version)),
                    7 => Results.Ok(Files(version)),
                    12 => Results.Ok(CheckoutInfo(store, version)),
                    13 => Results.Ok(new List<GetInfoAboutVersionMode13OutputDto>
                    {
                        new()
                        {
                            Name = version.Author ?? string.Empty,
                            FullName = FullName(store, version.Author),
                            DateOfCreate = version.Created,
                            DateModifity = version.Modified,
                        },
                    }),
                    20 => Results.Ok(Configuration(store, version, PlmServer.UserName(context))),
                    _ => throw PlmStore.BadRequest($"Режим {mode} не поддерживается"),
                };
            }
        });

        // The path along structure links from the context object(s) down to the version: one row per link, the object it
        // leads to and its depth (0 for the link under the context); empty when there is no path.
        api.MapPost("/find-path", (PlmStore store, FindPathInputDto body) =>
        {
            lock (store.Sync)
            {
                var result = new List<FindPathOutputDto>();
                List<int> context = ParseIds(body?.Context, "context");
                if (body == null || context.Contains(body.IdVersion) || store.Versions.All(item => item.Id != body.IdVersion))
                {
                    return result;
                }

                // Breadth first, so the path found is a shortest one.
                var reachedBy = new Dictionary<int, LinkRecord>();
                var visited = new HashSet<int>(context.Where(id => store.Versions.Any(item => item.Id == id)));
                var queue = new Queue<int>(visited);
                while (queue.Count > 0 && !reachedBy.ContainsKey(body.IdVersion))
                {
                    int parentId = queue.Dequeue();
                    foreach (LinkRecord link in StructureLinks(store, parentId))
                    {
                        if (visited.Add(link.ChildId))
                        {
                            reachedBy[link.ChildId] = link;
                            queue.Enqueue(link.ChildId);
                        }
                    }
                }

                if (!reachedBy.ContainsKey(body.IdVersion))
                {
                    return result;
                }

                var path = new List<LinkRecord>();
                for (int id = body.IdVersion; reachedBy.TryGetValue(id, out LinkRecord link); id = link.ParentId)
                {
                    path.Insert(0, link);
                }

                return path.Select((link, index) => new FindPathOutputDto { IdVersion = link.ChildId, LinkType = LinkTypeName(store, link.LinkTypeId), Level = index }).ToList();
            }
        });

        // The attribute values of a link.
        api.MapGet("/get-link-attributes-2", (PlmStore store, int linkId = 0, int mode = 0) =>
        {
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(linkId);
                return link.Attributes.Select(pair =>
                {
                    AttributeRecord attribute = store.Attributes.FirstOrDefault(item => item.Name == pair.Key);
                    return new GetLinkAttributes2OutputDto
                    {
                        Id = attribute?.Id ?? 0,
                        Name = pair.Key,
                        Value = ShownValue(attribute, pair.Value),
                        BaseValue = pair.Value.Value,
                        UnitGuid = pair.Value.UnitId,
                        Location = string.Empty,
                    };
                }).ToList();
            }
        });

        // A text attribute of a link as plain text (empty when the link has no value of it).
        api.MapGet("/text-plain-value-2", (PlmStore store, int linkId = 0, string attrName = null) =>
        {
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(linkId);
                store.AttributeByName(attrName);
                return new TextPlainValueOutputDto { TextPlainValue = link.Attributes.GetValueOrDefault(attrName)?.Value ?? string.Empty };
            }
        });

        // A text attribute of a version as plain text (empty when the version has no value of it).
        api.MapGet("/text-plain-value", (PlmStore store, int versionId = 0, string attrName = null) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(versionId);
                store.AttributeByName(attrName);
                return new TextPlainValueOutputDto { TextPlainValue = version.Attributes.GetValueOrDefault(attrName)?.Value ?? string.Empty };
            }
        });

        // The content of a binary attribute of a version (linkId 0) or of a link (versionId 0), base64; the bytes are those
        // uploaded, or the text value stored by a value update; empty when there is no value.
        api.MapGet("/get-attr-blob-value-by-id", (PlmStore store, int versionId = 0, string attrName = null, int linkId = 0) =>
        {
            lock (store.Sync)
            {
                Dictionary<string, AttributeValue> values = versionId > 0 ? store.VersionById(versionId).Attributes
                    : linkId > 0 ? store.LinkById(linkId).Attributes
                    : throw PlmStore.BadRequest("Не задан ни объект, ни связь");
                store.AttributeByName(attrName);
                AttributeValue value = values.GetValueOrDefault(attrName);
                byte[] data = value?.Blob ?? (value?.Value != null ? Encoding.UTF8.GetBytes(value.Value) : null);
                var result = new List<GetAttrBlobValueByIdOutputDto>();
                if (data != null)
                {
                    result.Add(new GetAttrBlobValueByIdOutputDto { Data = Convert.ToBase64String(data) });
                }

                return result;
            }
        });

        // The entries of the links, in the order of the ids asked; unknown links have none.
        api.MapGet("/get-links-entries", (PlmStore store, [FromQuery] int[] linkIds) =>
        {
            lock (store.Sync)
            {
                return (linkIds ?? Array.Empty<int>()).Distinct().SelectMany(linkId => store.LinkEntries.Where(item => item.LinkId == linkId))
                    .Select(entry => new GetLinkEntriesOutputDto
                    {
                        LinkId = entry.LinkId,
                        LinkEntryId = entry.Id,
                        LinkEntryKind = entry.Kind,
                        CadKey = entry.CadKey ?? string.Empty,
                        CadPlacement = entry.CadPlacement ?? string.Empty,
                        MinQuantity = entry.MinQuantity,
                        MaxQuantity = entry.MaxQuantity,
                        LinkEntryGuid = entry.Guid ?? string.Empty,
                        FamilyKey = entry.FamilyKey ?? string.Empty,
                    }).ToList();
            }
        });

        // One link: mode 1 its quantity and order, mode 2 its ends, type and order.
        api.MapGet("/get-info-about-link", (PlmStore store, int linkId = 0, int mode = 0) =>
        {
            lock (store.Sync)
            {
                CheckLinkMode(mode);
                return Results.Ok(LinkInfo(store, store.LinkById(linkId), mode));
            }
        });

        // The same for several links, in the order of the ids asked; ids not in the store are left out.
        api.MapGet("/get-info-about-links-by-ids", (PlmStore store, [FromQuery] int[] linkIds, int mode = 0) =>
        {
            lock (store.Sync)
            {
                CheckLinkMode(mode);
                return Results.Ok((linkIds ?? Array.Empty<int>()).Select(id => store.Links.FirstOrDefault(item => item.Id == id)).Where(item => item != null)
                    .Select(link => LinkInfo(store, link, mode)).ToList());
            }
        });

        // The objects linked to the version: its children, or with inverse the objects it belongs to.
        api.MapGet("/get-l-objs", (PlmStore store, int versionId = 0, bool inverse = false) =>
        {
            lock (store.Sync)
            {
                store.VersionById(versionId);
                return LinksOf(store, versionId, inverse).Select(link => new GetLObjsOutputDto
                {
                    VersionId = inverse ? link.ParentId : link.ChildId,
                    LinkId = link.Id,
                    LinkTypeId = link.LinkTypeId,
                    MaxQuantity = link.MaxQuantity,
                    LinkOrder = link.Order,
                }).ToList();
            }
        });

        // The links between two versions; whoParent 1 when the first is the parent, 2 when the second is.
        api.MapGet("/get-links", (PlmStore store, int versionId1 = 0, int versionId2 = 0) =>
        {
            lock (store.Sync)
            {
                store.VersionById(versionId1);
                store.VersionById(versionId2);
                return store.Links.Where(link => link.ParentId == versionId1 && link.ChildId == versionId2 || link.ParentId == versionId2 && link.ChildId == versionId1)
                    .OrderBy(link => link.Order ?? int.MaxValue).ThenBy(link => link.Id)
                    .Select(link => new GetLinksOutputDto
                    {
                        LinkId = link.Id,
                        LinkTypeName = LinkTypeName(store, link.LinkTypeId),
                        WhoParent = link.ParentId == versionId1 ? 1 : 2,
                        LinkOrder = link.Order,
                    }).ToList();
            }
        });

        // The objects linked to each of the versions by links of the given types (all types when none given): idParent is
        // the version asked, idChild the object at the other end (its parent when inverse).
        api.MapGet("/get-linked-objects-for-objects", (PlmStore store, HttpContext context, string ids = null, string linkTypeIds = null, bool inverse = false) =>
        {
            lock (store.Sync)
            {
                string user = PlmServer.UserName(context);
                List<int> linkTypes = ParseIds(linkTypeIds, "linkTypeIds");
                var result = new List<GetLinkedObjectsForObjectsOutputDto>();
                foreach (int id in ParseIds(ids, "ids").Distinct().Where(id => store.Versions.Any(item => item.Id == id)))
                {
                    foreach (LinkRecord link in LinksOf(store, id, inverse).Where(link => linkTypes.Count == 0 || linkTypes.Contains(link.LinkTypeId)))
                    {
                        VersionRecord other = store.Versions.FirstOrDefault(item => item.Id == (inverse ? link.ParentId : link.ChildId));
                        if (other == null)
                        {
                            continue;
                        }

                        result.Add(new GetLinkedObjectsForObjectsOutputDto
                        {
                            IdParent = id,
                            IdLink = link.Id,
                            LinkTypeName = LinkTypeName(store, link.LinkTypeId),
                            MaxQuantity = link.MaxQuantity,
                            LinkOrder = link.Order,
                            IdChild = other.Id,
                            IdType = other.TypeId,
                            IdState = other.StateId,
                            Product = other.Product ?? string.Empty,
                            Version = other.Version ?? string.Empty,
                            AccessLevel = store.AccessLevelOf(other, user),
                            IdLock = other.LockId,
                        });
                    }
                }

                return result;
            }
        });

        // The objects linked to the version by links of one type (named by its name or its inverse name; all types when
        // empty): its children, or with inverse its parents.
        api.MapGet("/get-linked-objects-2", (PlmStore store, HttpContext context, int versionId = 0, string linkType = null, bool inverse = false,
            bool option1 = false, bool option2 = false) =>
        {
            lock (store.Sync)
            {
                string user = PlmServer.UserName(context);
                store.VersionById(versionId);
                int? linkTypeId = null;
                if (!string.IsNullOrEmpty(linkType))
                {
                    LinkTypeRecord type = store.LinkTypeByName(linkType);
                    linkTypeId = type.Id;
                    // The inverse name reads the link the other way round.
                    inverse ^= type.Name != linkType;
                }

                var result = new List<GetLinkedObjects2OutputDto>();
                foreach (LinkRecord link in LinksOf(store, versionId, inverse).Where(link => linkTypeId == null || link.LinkTypeId == linkTypeId))
                {
                    VersionRecord other = store.Versions.FirstOrDefault(item => item.Id == (inverse ? link.ParentId : link.ChildId));
                    if (other == null)
                    {
                        continue;
                    }

                    result.Add(new GetLinkedObjects2OutputDto
                    {
                        LinkId = link.Id,
                        VersionId = other.Id,
                        TypeId = other.TypeId,
                        Product = other.Product ?? string.Empty,
                        Version = other.Version ?? string.Empty,
                        StateId = other.StateId,
                        MinQuantity = link.MinQuantity,
                        MaxQuantity = link.MaxQuantity,
                        LabelName = store.States.FirstOrDefault(item => item.Id == other.StateId)?.Name ?? string.Empty,
                        LockId = other.LockId,
                        AccessLevel = store.AccessLevelOf(other, user),
                        Label = other.StateId,
                        LinkOrder = link.Order,
                    });
                }

                return result;
            }
        });

        // The whole structure under the versions: every structure link below them once, as (parent, link).
        api.MapGet("/get-full-tree", (PlmStore store, string versionIds = null, int mode = 0) =>
        {
            lock (store.Sync)
            {
                var result = new List<GetFullTreeOutputDto>();
                List<int> roots = ParseIds(versionIds, "versionIds");
                roots.ForEach(id => store.VersionById(id));
                var visited = new HashSet<int>(roots);
                var queue = new Queue<int>(visited);
                while (queue.Count > 0)
                {
                    int parentId = queue.Dequeue();
                    foreach (LinkRecord link in StructureLinks(store, parentId))
                    {
                        result.Add(new GetFullTreeOutputDto { IdParent = parentId, IdLink = link.Id });
                        if (visited.Add(link.ChildId))
                        {
                            queue.Enqueue(link.ChildId);
                        }
                    }
                }

                return result;
            }
        });

        // The versions and every object in the structure under them, each once; used counts the links to it in that structure,
        // the parent flags tell whether the object it was reached through is closed to the caller or held by another's checkout.
        api.MapGet("/get-all-linked-objects", (PlmStore store, HttpContext context, string versionIds = null) =>
        {
            lock (store.Sync)
            {
                string user = PlmServer.UserName(context);
                List<int> roots = ParseIds(versionIds, "versionIds").Distinct().ToList();
                var order = roots.Select(store.VersionById).ToList();
                var reachedFrom = new Dictionary<int, VersionRecord>();
                var used = new Dictionary<int, int>();
                var visited = new HashSet<int>(roots);
                var queue = new Queue<VersionRecord>(order);
                while (queue.Count > 0)
                {
                    VersionRecord parent = queue.Dequeue();
                    foreach (LinkRecord link in StructureLinks(store, parent.Id))
                    {
                        used[link.ChildId] = used.GetValueOrDefault(link.ChildId) + 1;
                        VersionRecord child = store.Versions.FirstOrDefault(item => item.Id == link.ChildId);
                        if (child != null && visited.Add(child.Id))
                        {
                            reachedFrom[child.Id] = parent;
                            order.Add(child);
                            queue.Enqueue(child);
                        }
                    }
                }

                return order.Select(version =>
                {
                    VersionRecord parent = reachedFrom.GetValueOrDefault(version.Id);
                    return new GetAllLinkedObjectsOutputDto
                    {
                        IdVersion = version.Id,
                        IdObjectType = version.TypeId,
                        IdState = version.StateId,
                        Product = version.Product,
                        Version = version.Version,
                        IdLock = version.LockId == 0 ? null : version.LockId,
                        AccessLevel = store.AccessLevelOf(version, user),
                        LabelName = store.States.FirstOrDefault(item => item.Id == version.StateId)?.Name,
                        Used = used.GetValueOrDefault(version.Id),
                        ParentAccessDenied = parent != null && store.AccessLevelOf(parent, user) == 0 ? 1 : 0,
                        ParentLockDenied = parent != null && parent.LockId != 0 && !HoldsCheckout(store, parent.LockId, user) ? 1 : 0,
                    };
                }).ToList();
            }
        });

        // The states the version may pass to: those its type allows, other than the one it is in.
        api.MapGet("/get-state-next-states-ex", (PlmStore store, int versionId = 0) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(versionId);
                return store.StatesOfType(version.TypeId).Where(state => state.Id != version.StateId)
                    .Select(state => new GetStateNextStatesExOutputDto { IdState = state.Id }).ToList();
            }
        });

        // All versions of the object with the type and key, oldest first; each names the version it was made from (when the
        // store does not know it, the one made before it).
        api.MapGet("/get-version-list-2", (PlmStore store, HttpContext context, int typeId = 0, string product = null) =>
        {
            lock (store.Sync)
            {
                string user = PlmServer.UserName(context);
                store.TypeById(typeId);
                var versions = store.Versions.Where(item => item.TypeId == typeId && item.Product == product).OrderBy(item => item.Id).ToList();
                return versions.Select((version, index) => new GetVersionList2OutputDto
                {
                    IdVersion = version.Id,
                    IdParentVersion = version.ParentVersionId != 0 ? version.ParentVersionId : index == 0 ? 0 : versions[index - 1].Id,
                    IdType = version.TypeId,
                    IdState = version.StateId,
                    Product = version.Product ?? string.Empty,
                    Version = version.Version ?? string.Empty,
                    AccessLevel = store.AccessLevelOf(version, user),
                    IdLock = version.LockId,
                }).ToList();
            }
        });

        // The files of several versions: one reply per input, in input order.
        api.MapPost("/get-info-about-versions-mode-7", (PlmStore store, List<GetInfoAboutVersionsMode7InputDto> body) =>
        {
            lock (store.Sync)
            {
                return (body ?? new List<GetInfoAboutVersionsMode7InputDto>())
                    .Select(item => new GetInfoAboutVersionsMode7OutputDto { FileInfoCollection = Files(ResolveVersion(store, item.TypeName, item.ProductName, item.VersionNumber, item.VersionId)) })
                    .ToList();
            }
        });
    }

    /// <summary>
    /// Ids written with commas; an empty text gives none, anything else that is not a number is a bad request.
    /// </summary>
    private static List<int> ParseIds(string text, string name)
    {
        var result = new List<int>();
        foreach (string part in (text ?? string.Empty).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
        {
            result.Add(int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id) ? id : throw PlmStore.BadRequest($"Неверный идентификатор '{part}' в {name}"));
        }

        return result;
    }

    /// <summary>
    /// The versions of the object with the type and key, oldest first.
    /// </summary>
    private static List<VersionRecord> VersionsOf(PlmStore store, string typeName, string product)
    {
        int typeId = store.TypeByName(typeName).Id;
        return store.Versions.Where(item => item.TypeId == typeId && item.Product == product).OrderBy(item => item.Id).ToList();
    }

    /// <summary>
    /// The version with the id, or else the one with the type, key and version number (the latest when no number is given).
    /// </summary>
    private static VersionRecord ResolveVersion(PlmStore store, string typeName, string product, string versionNumber, int versionId)
    {
        if (versionId > 0)
        {
            return store.VersionById(versionId);
        }

        if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(product))
        {
            throw PlmStore.BadRequest("Не задана версия объекта");
        }

        List<VersionRecord> versions = VersionsOf(store, typeName, product);
        return (string.IsNullOrEmpty(versionNumber) ? versions.LastOrDefault() : versions.FirstOrDefault(item => item.Version == versionNumber))
            ?? throw PlmStore.NotFound($"Объект '{typeName}' '{product}' '{versionNumber}' не найден");
    }

    /// <summary>
    /// Whether the user is connected to the checkout.
    /// </summary>
    private static bool HoldsCheckout(PlmStore store, int checkoutId, string userName) =>
        store.Checkouts.FirstOrDefault(item => item.Id == checkoutId)?.Users.Contains(userName, StringComparer.OrdinalIgnoreCase) == true;

    private static string FullName(PlmStore store, string userName) =>
        store.UserByName(userName)?.FullName ?? userName ?? string.Empty;

    private static string LinkTypeName(PlmStore store, int linkTypeId) => store.LinkTypes.FirstOrDefault(item => item.Id == linkTypeId)?.Name ?? string.Empty;

    /// <summary>
    /// The links from the version to its children, or with inverse to its parents, in link order.
    /// </summary>
    private static IEnumerable<LinkRecord> LinksOf(PlmStore store, int versionId, bool inverse) =>
        store.Links.Where(link => inverse ? link.ChildId == versionId : link.ParentId == versionId).OrderBy(link => link.Order ?? int.MaxValue).ThenBy(link => link.Id);

    /// <summary>
    /// The structure (vertical) links from the version to its children.
    /// </summary>
    private static IEnumerable<LinkRecord> StructureLinks(PlmStore store, int versionId) =>
        LinksOf(store, versionId, false).Where(link => store.LinkTypes.FirstOrDefault(item => item.Id == link.LinkTypeId)?.IsVertical ?? true);

    /// <summary>
    /// The value as shown: the display text of binary values (their content is read apart), else the value itself.
    /// </summary>
    private static string ShownValue(AttributeRecord attribute, AttributeValue value) =>
        attribute?.Type is 6 or 7 ? value.DisplayValue ?? string.Empty : value.Value ?? value.DisplayValue;

    /// <summary>
    /// Mode 3: the attribute values the version has, with their unit (the value kept is in the base unit).
    /// </summary>
    private static List<GetInfoAboutVersionMode3OutputDto> AttributeValues(PlmStore store, VersionRecord version) =>
        version.Attributes.Select(pair =>
        {
            AttributeRecord attribute = store.Attributes.FirstOrDefault(item => item.Name == pair.Key);
            return new GetInfoAboutVersionMode3OutputDto
            {
                Id = attribute?.Id ?? 0,
                Name = pair.Key,
                Value = ShownValue(attribute, pair.Value),
                BaseValue = pair.Value.Value,
                IdUnit = pair.Value.UnitId,
                Location = string.Empty,
            };
        }).ToList();

    /// <summary>
    /// Mode 7: the files of the version.
    /// </summary>
    private static List<GetInfoAboutVersionMode7OutputDto> Files(VersionRecord version) =>
        version.Files.Select(file => new GetInfoAboutVersionMode7OutputDto
        {
            IdFile = file.Id,
            Name = file.Name ?? string.Empty,
            LocalName = file.LocalName ?? string.Empty,
            Size = file.Data?.LongLength ?? 0,
            DateOfCreate = file.Created,
            ModifiedUtc = file.Modified.ToUniversalTime(),
            ReadOnly = file.ReadOnly ? 1 : 0,
        }).ToList();

    /// <summary>
    /// Mode 12: who holds the version in a checkout (the first user connected to it) and since when; none when it is free.
    /// </summary>
    private static List<GetInfoAboutVersionMode12OutputDto> CheckoutInfo(PlmStore store, VersionRecord version)
    {
        var result = new List<GetInfoAboutVersionMode12OutputDto>();
        CheckoutRecord checkout = store.Checkouts.FirstOrDefault(item => item.Id == version.LockId);
        if (version.LockId != 0 && checkout != null)
        {
            string user = checkout.Users.FirstOrDefault() ?? string.Empty;
            result.Add(new GetInfoAboutVersionMode12OutputDto { Name = user, FullName = FullName(store, user), Date = checkout.Created });
        }

        return result;
    }

    /// <summary>
    /// Mode 20: the change groups of the version, one row per link in each of their variants, with whether the group and
    /// the variant are in the caller's current configuration.
    /// </summary>
    private static List<GetInfoAboutVersionMode20OutputDto> Configuration(PlmStore store, VersionRecord version, string userName)
    {
        var result = new List<GetInfoAboutVersionMode20OutputDto>();
        List<int> chosen = store.CurrentConfigOf(userName).VariantIds;
        foreach (ChangeGroupRecord group in store.ChangeGroups.Where(item => item.VersionId == version.Id).OrderBy(item => item.Id))
        {
            List<ChangeVariantRecord> variants = store.ChangeVariants.Where(item => item.GroupId == group.Id).OrderBy(item => item.Id).ToList();
            bool groupChosen = variants.Any(item => chosen.Contains(item.Id));
            // A group without variants, and a variant without links, still give one row (its link fields empty).
            foreach (ChangeVariantRecord variant in variants.DefaultIfEmpty())
            {
                List<LinkRecord> links = variant == null ? new List<LinkRecord>()
                    : store.VariantMembers.Where(item => item.VariantId == variant.Id).Select(item => store.Links.FirstOrDefault(link => link.Id == item.LinkId))
                        .Where(item => item != null).OrderBy(item => item.Order ?? int.MaxValue).ThenBy(item => item.Id).ToList();
                foreach (LinkRecord link in links.DefaultIfEmpty())
                {
                    VersionRecord child = link == null ? null : store.Versions.FirstOrDefault(item => item.Id == link.ChildId);
                    result.Add(new GetInfoAboutVersionMode20OutputDto
                    {
                        IdGroupChange = group.Id,
                        GroupChangeName = group.Name ?? string.Empty,
                        GroupChangeType = group.GroupType,
                        GroupInCurrentConf = groupChosen ? 1 : 0,
                        IdVariant = variant?.Id ?? 0,
                        VariantName = variant?.Name ?? string.Empty,
                        Basic = variant?.IsBasic == true ? 1 : 0,
                        VariantInCurrentConf = variant != null && chosen.Contains(variant.Id) ? 1 : 0,
                        IdLink = link?.Id ?? 0,
                        IdParent = link?.ParentId ?? 0,
                        LinkType = link == null ? string.Empty : LinkTypeName(store, link.LinkTypeId),
                        IdVersion = child?.Id ?? 0,
                        IdType = child?.TypeId ?? 0,
                        IdState = child?.StateId ?? 0,
                        Product = child?.Product ?? string.Empty,
                        Version = child?.Version ?? string.Empty,
                        IdLock = child?.LockId ?? 0,
                        AccessLevel = child == null ? 0 : store.AccessLevelOf(child, userName),
                    });
                }
            }
        }

        return result;
    }

    private static void CheckLinkMode(int mode)
    {
        if (mode is not (1 or 2))
        {
            throw PlmStore.BadRequest($"Режим {mode} не поддерживается");
        }
    }

    /// <summary>
    /// Mode 1: the link's quantity and order; mode 2: its ends, type and order.
    /// </summary>
    private static object LinkInfo(PlmStore store, LinkRecord link, int mode) => mode == 1
        ? new GetInfoAboutLinkMode1OutputDto { Id = link.Id, MaxQuantity = link.MaxQuantity, LinkOrder = link.Order }
        : new GetInfoAboutLinkMode2OutputDto { LinkId = link.Id, ParentId = link.ParentId, ChildId = link.ChildId, LinkTypeName = LinkTypeName(store, link.LinkTypeId), LinkOrder = link.Order };
}
