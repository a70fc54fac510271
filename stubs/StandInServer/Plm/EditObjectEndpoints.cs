// Stand-in for the PLM server's web API: the EditObject area (creating, changing and deleting objects, links and values).
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;

namespace StandInServer.Plm;

public static class EditObjectEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        api.MapPost("/new-object", (PlmStore store, HttpContext context, [FromBody] NewObjectInputDto body) =>
        {
            lock (store.Sync)
            {
                TypeRecord type = store.Types.FirstOrDefault(item => item.Name == body.TypeName)
                    ?? throw PlmStore.BadRequest($"Тип '{body.TypeName}' не найден");
                VersionRecord version = store.CreateObject(type, body.KeyAttribute, PlmServer.UserName(context));
                version.IsProject = body.IsProject;
                return version.Id;
            }
        });

        api.MapPost("/create-bo-object", (PlmStore store, HttpContext context, [FromBody] CreateBoObjectInputDto body) =>
        {
            lock (store.Sync)
            {
                if (string.IsNullOrEmpty(body.Location))
                {
                    throw PlmStore.BadRequest("Не задано расположение внешнего объекта");
                }

                TypeRecord type = store.Types.FirstOrDefault(item => item.Name == body.Type)
                    ?? throw PlmStore.BadRequest($"Тип '{body.Type}' не найден");
                // The stand-in has no external system to name the object: a many-to-one object takes the product sent,
                // any other the location itself.
                string product = string.IsNullOrEmpty(body.ManyToOneProduct) ? body.Location : body.ManyToOneProduct;
                VersionRecord version = store.CreateObject(type, product, PlmServer.UserName(context));
                version.Location = body.Location;
                return version.Id;
            }
        });

        api.MapDelete("/kill-versions", (PlmStore store, [FromBody] KillVersionsInputDto body) =>
        {
            lock (store.Sync)
            {
                List<VersionRecord> versions = (body.Ids ?? []).Select(store.VersionById).ToList();
                foreach (VersionRecord version in versions.Distinct())
                {
                    store.DeleteVersion(version);
                }

                return Results.Ok();
            }
        });

        api.MapPost("/move-link-to-version", (PlmStore store, HttpContext context, [FromBody] MoveLinkToVersionDto body) =>
        {
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(body.LinkId);
                VersionRecord target = store.VersionById(body.VersionId);
                if (store.VersionById(link.ChildId).MainId == target.MainId)
                {
                    link.ChildId = target.Id;
                }
                else if (store.VersionById(link.ParentId).MainId == target.MainId)
                {
                    link.ParentId = target.Id;
                }
                else
                {
                    throw PlmStore.BadRequest($"Версия {target.Id} не является версией объекта связи {link.Id}");
                }

                PlmStore.Touch(store.VersionById(link.ParentId), PlmServer.UserName(context));
                return link.Id;
            }
        });

        api.MapPost("/create-copy", (PlmStore store, HttpContext context, [FromBody] CreateCopyInputDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord source = store.VersionById(body.VersionId);
                TypeRecord type = store.TypeById(source.TypeId);
                VersionRecord copy = store.CreateObject(type, body.ProductName, PlmServer.UserName(context), body.StateName);
                copy.IsProject = source.IsProject;
                copy.Location = source.Location;
                foreach (KeyValuePair<string, AttributeValue> value in PlmStore.CopyValues(source.Attributes).Where(item => item.Key != type.KeyAttributeName))
                {
                    copy.Attributes[value.Key] = value.Value;
                }

                foreach (FileRecord file in source.Files)
                {
                    Welletec.Vertical.Loodsman.FileInfo rename = body.FileList?.FirstOrDefault(item => item.Filename == file.Name);
                    copy.Files.Add(store.CopyFile(file, rename?.NewFilename, rename?.NewLocalname));
                }

                return copy.Id;
            }
        });

        api.MapPut("/up-link-attr-value", (PlmStore store, HttpContext context, [FromBody] UpLinkAttrValueInputDto body) =>
            SetLinkValue(store, context, body));

        api.MapPut("/up-link-attr-value-for-bo", (PlmStore store, HttpContext context, [FromBody] UpLinkAttrValueForBoInputDto body) =>
        {
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(body.LinkId);
                if (!string.IsNullOrEmpty(body.LinkType) && store.LinkTypeByName(body.LinkType).Id != link.LinkTypeId)
                {
                    throw PlmStore.BadRequest($"Связь {link.Id} не является связью '{body.LinkType}'");
                }
            }

            return SetLinkValue(store, context, body);
        });

        api.MapPost("/set-link-blob-attr-display-value", (PlmStore store, HttpContext context, [FromBody] SetLinkBlobAttrDisplayValueInputDto body) =>
        {
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(body.LinkId);
                AttributeRecord attribute = store.LinkAttribute(link, body.AttrName);
                SetDisplayValue(link.Attributes, attribute, body.AttrDisplayName);
                PlmStore.Touch(store.VersionById(link.ParentId), PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        api.MapPost("/set-independent-link-attributes", (PlmStore store, HttpContext context, [FromBody] SetIndependentLinkAttributesInputDto body) =>
        {
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(body.LinkId);
                var result = Fill(store, body.Location, body.AttributeNames, link.Attributes, name => store.LinkAttribute(link, name));
                PlmStore.Touch(store.VersionById(link.ParentId), PlmServer.UserName(context));
                return result;
            }
        });

        api.MapPost("/set-independent-attributes", (PlmStore store, HttpContext context, [FromBody] SetIndependentAttributesInputDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(body.VersionId);
                var result = Fill(store, body.Location, body.AttributeNames, version.Attributes, name => store.ObjectAttribute(version.TypeId, name), version.Id);
                PlmStore.Touch(version, PlmServer.UserName(context));
                return result;
            }
        });

        api.MapDelete("/delete-link-entries", (PlmStore store, [FromBody] List<int> ids) =>
        {
            lock (store.Sync)
            {
                List<LinkEntryRecord> entries = (ids ?? []).Select(id => store.LinkEntries.FirstOrDefault(item => item.Id == id)
                    ?? throw PlmStore.NotFound($"Экземпляр состава {id} не найден")).ToList();
                foreach (LinkEntryRecord entry in entries)
                {
                    store.LinkEntries.Remove(entry);
                }

                return Results.Ok();
            }
        });

        api.MapPost("/add-link-entries", (PlmStore store, [FromBody] List<AddLinkEntriesInputDto> body) =>
        {
            lock (store.Sync)
            {
                foreach (AddLinkEntriesInputDto item in body ?? [])
                {
                    store.LinkById(item.LinkId);
                }

                var result = new List<AddLinkEntriesOutputDto>();
                foreach (AddLinkEntriesInputDto item in body ?? [])
                {
                    // An entry sent without quantities stands for one piece.
                    bool noQuantity = item.MinQuantity == 0 && item.MaxQuantity == 0;
                    var entry = new LinkEntryRecord
                    {
                        Id = store.NextId(),
                        LinkId = item.LinkId,
                        Kind = 1,
                        Guid = string.IsNullOrEmpty(item.LinkEntryGuid) ? Guid.NewGuid().ToString() : item.LinkEntryGuid,
                        FamilyKey = item.FamilyKey,
                        CadKey = item.CadKey,
                        CadPlacement = item.CadPlacement,
                        MinQuantity = noQuantity ? 1 : item.MinQuantity,
                        MaxQuantity = noQuantity ? 1 : item.MaxQuantity
                    };
                    store.LinkEntries.Add(entry);
                    result.Add(new AddLinkEntriesOutputDto { LinkEntryId = entry.Id });
                }

                return result;
            }
        });

        api.MapPost("/set-link-order", (PlmStore store, HttpContext context, [FromBody] SetLinkOrderInputDto body) =>
        {
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(body.LinkId);
                // The link takes the place asked among its siblings (clamped), and the siblings are numbered 1..n again.
                List<LinkRecord> siblings = store.Links
                    .Where(item => item.ParentId == link.ParentId && item.LinkTypeId == link.LinkTypeId && item.Id != link.Id)
                    .OrderBy(item => item.Order ?? int.MaxValue).ThenBy(item => item.Id).ToList();
                siblings.Insert(Math.Clamp(body.LinkOrder, 1, siblings.Count + 1) - 1, link);
                for (int i = 0; i < siblings.Count; i++)
                {
                    siblings[i].Order = i + 1;
                }

                PlmStore.Touch(store.VersionById(link.ParentId), PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        api.MapPut("/up-links", (PlmStore store, HttpContext context, [FromBody] UpLinksInputDto body) =>
        {
            lock (store.Sync)
            {
                foreach (UpLinkInputDto item in body.ObjectsData ?? [])
                {
                    UpLink(store, PlmServer.UserName(context), item);
                }

                return Results.Ok();
            }
        });

        api.MapPut("/up-attr-value-by-id", (PlmStore store, HttpContext context, [FromBody] UpAttrValueByIdInputDto body) =>
            SetObjectValue(store, context, body));

        api.MapPut("/up-attr-value-for-bo-by-id", (PlmStore store, HttpContext context, [FromBody] UpAttrValueForBoByIdInputDto body) =>
            SetObjectValue(store, context, body));

        api.MapPost("/set-blob-attr-display-value", (PlmStore store, HttpContext context, [FromBody] SetBlobAttrDisplayValueInputDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(body.ObjectId);
                AttributeRecord attribute = store.ObjectAttribute(version.TypeId, body.AttrName);
                SetDisplayValue(version.Attributes, attribute, body.AttrDisplayName);
                PlmStore.Touch(version, PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        api.MapPut("/up-link", (PlmStore store, HttpContext context, [FromBody] UpLinkInputDto body) =>
        {
            lock (store.Sync)
            {
                return UpLink(store, PlmServer.UserName(context), body);
            }
        });

        api.MapPut("/up-object", (PlmStore store, HttpContext context, [FromBody] UpObjectInputDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.FindVersion(body.TypeName, body.ProductName, null);
                store.RenameObject(version.MainId, body.NewProductName, PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        api.MapPost("/update-state-on-object-by-id", (PlmStore store, HttpContext context, [FromBody] UpdateStateOnObjectByIdInputDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(body.IdVersion);
                if (string.IsNullOrEmpty(body.StateName))
                {
                    throw PlmStore.BadRequest("Не задано состояние");
                }

                version.StateId = store.StateFor(version.TypeId, body.StateName);
                PlmStore.Touch(version, PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        api.MapPost("/new-version", (PlmStore store, HttpContext context, [FromBody] CreateNewVersionObjDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord source = store.FindVersion(body.TypeName, body.ProductName, body.VersionNumber);
                TypeRecord type = store.TypeById(source.TypeId);
                if (!type.IsVersioned)
                {
                    throw PlmStore.BadRequest($"Тип '{type.Name}' не версионный");
                }

                string user = PlmServer.UserName(context);
                var version = new VersionRecord
                {
                    Id = store.NextId(),
                    MainId = source.MainId,
                    ParentVersionId = source.Id,
                    TypeId = source.TypeId,
                    Product = source.Product,
                    Version = store.NextVersionNumber(source, body.Group),
                    StateId = store.StateFor(source.TypeId, body.StateName),
                    Location = source.Location,
                    IsProject = source.IsProject,
                    Author = user,
                    Modifier = user,
                    Attributes = PlmStore.CopyValues(source.Attributes)
                };
                // Params bit 2 (sent for documents) carries the files over to the new version.
                if ((body.Params & 2) != 0)
                {
                    version.Files.AddRange(source.Files.Select(file => store.CopyFile(file)));
                }

                store.Versions.Add(version);
                // The new version gets the structure of the old one: the links where it is the parent.
                foreach (LinkRecord link in store.Links.Where(item => item.ParentId == source.Id).ToList())
                {
                    store.CopyLink(link, version.Id);
                }

                return version.Id;
            }
        });

        api.MapPost("/update-bo-object", (PlmStore store, HttpContext context, [FromQuery] int versionId, [FromBody] UpdateBoObjectInputDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(versionId);
                XDocument document;
                try
                {
                    document = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(body.UpdatedBoObject ?? string.Empty)));
                }
                catch (Exception e) when (e is FormatException or System.Xml.XmlException)
                {
                    throw new StandInException(400, "Описание внешнего объекта не является XML в base64", e.Message);
                }

                string product = document.Descendants("Product").FirstOrDefault()?.Value;
                if (product != null && product != version.Product)
                {
                    store.RenameObject(version.MainId, product, PlmServer.UserName(context));
                }

                PlmStore.Touch(version, PlmServer.UserName(context));
                return Results.Ok();
            }
        });
    }

    private static IResult SetObjectValue(PlmStore store, HttpContext context, UpAttrValueByIdInputDto body)
    {
        lock (store.Sync)
        {
            VersionRecord version = store.VersionById(body.IdVersion);
            AttributeRecord attribute = store.ObjectAttribute(version.TypeId, body.AttrName);
            string user = PlmServer.UserName(context);
            if (attribute.Name == store.TypeById(version.TypeId).KeyAttributeName)
            {
                // The key attribute is the object's name: setting it renames the object.
                if (body.Delete)
                {
                    throw PlmStore.BadRequest($"Ключевой атрибут '{attribute.Name}' нельзя удалить");
                }

                store.RenameObject(version.MainId, body.AttrValue, user);
                return Results.Ok();
            }

            PlmStore.SetValue(version.Attributes, attribute, body.AttrValue, body.IdUnit, body.Delete);
            PlmStore.Touch(version, user);
            return Results.Ok();
        }
    }

    private static IResult SetLinkValue(PlmStore store, HttpContext context, UpLinkAttrValueInputDto body)
    {
        lock (store.Sync)
        {
            LinkRecord link = store.LinkById(body.LinkId);
            AttributeRecord attribute = store.LinkAttribute(link, body.AttrName);
            PlmStore.SetValue(link.Attributes, attribute, body.AttrValue, body.UnitId, body.DeleteAttr);
            PlmStore.Touch(store.VersionById(link.ParentId), PlmServer.UserName(context));
            return Results.Ok();
        }
    }

    /// <summary>
    /// Sets the display text of a large value; with no value yet, a non-empty display text makes one.
    /// </summary>
    private static void SetDisplayValue(Dictionary<string, AttributeValue> values, AttributeRecord attribute, string displayValue)
    {
        if (values.TryGetValue(attribute.Name, out AttributeValue value))
        {
            value.DisplayValue = displayValue;
        }
        else if (!string.IsNullOrEmpty(displayValue))
        {
            values[attribute.Name] = new AttributeValue { DisplayValue = displayValue };
        }
    }

    /// <summary>
    /// Fills attributes from the external object at the location. The stand-in has no external system: the external
    /// object is played by the objects bound to that location, whose values are taken. One entry per attribute;
    /// an empty error means filled.
    /// </summary>
    private static List<SetIndependentAttributesOutputDto> Fill(PlmStore store, string location, List<string> names,
        Dictionary<string, AttributeValue> target, Func<string, AttributeRecord> attributeOf, int exceptVersionId = 0)
    {
        var result = new List<SetIndependentAttributesOutputDto>();
        List<VersionRecord> sources = store.Versions
            .Where(item => !string.IsNullOrEmpty(location) && item.Location == location && item.Id != exceptVersionId)
            .OrderByDescending(item => item.Id).ToList();
        foreach (string name in names ?? [])
        {
            var entry = new SetIndependentAttributesOutputDto { Name = name };
            result.Add(entry);
            try
            {
                AttributeRecord attribute = attributeOf(name);
                AttributeValue value = sources.Select(item => item.Attributes.GetValueOrDefault(attribute.Name)).FirstOrDefault(item => item != null);
                if (value == null)
                {
                    entry.Error = $"Внешний объект '{location}' не содержит значения атрибута '{name}'";
                    continue;
                }

                target[attribute.Name] = PlmStore.CopyValues(new() { [attribute.Name] = value })[attribute.Name];
            }
            catch (StandInException e)
            {
                entry.Error = e.Message;
            }
        }

        return result;
    }

    /// <summary>
    /// Creates, changes or (DelLink) deletes a link and returns its id. A new link is named by its ends and type.
    /// </summary>
    private static int UpLink(PlmStore store, string user, UpLinkInputDto body)
    {
        if (body.LinkId != 0)
        {
            LinkRecord link = store.LinkById(body.LinkId);
            VersionRecord parent = store.VersionById(link.ParentId);
            if (body.DelLink)
            {
                store.DeleteLink(link);
            }
            else
            {
                link.MinQuantity = body.MinQuantity;
                link.MaxQuantity = body.MaxQuantity;
            }

            PlmStore.Touch(parent, user);
            return link.Id;
        }

        LinkTypeRecord linkType = store.LinkTypeByName(body.LinkType);
        VersionRecord first = store.FindVersion(body.ParentType, body.ParentProduct, body.ParentVersion);
        VersionRecord second = store.FindVersion(body.ChildType, body.ChildProduct, body.ChildVersion);
        // A link named by its inverse name runs the other way.
        bool inverse = linkType.Name != body.LinkType;
        VersionRecord parentVersion = inverse ? second : first;
        VersionRecord childVersion = inverse ? first : second;
        if (body.DelLink)
        {
            LinkRecord existing = store.Links.FirstOrDefault(item => item.ParentId == parentVersion.Id && item.ChildId == childVersion.Id && item.LinkTypeId == linkType.Id)
                ?? throw PlmStore.NotFound($"Связь '{body.LinkType}' между {parentVersion.Id} и {childVersion.Id} не найдена");
            store.DeleteLink(existing);
            PlmStore.Touch(parentVersion, user);
            return existing.Id;
        }

        if (parentVersion.Id == childVersion.Id)
        {
            throw PlmStore.BadRequest("Объект не может быть связан сам с собой");
        }

        if (store.TypeLinksFor(parentVersion.TypeId, childVersion.TypeId, linkType.Id).Count == 0)
        {
            throw PlmStore.BadRequest($"Связь '{linkType.Name}' от типа '{store.TypeById(parentVersion.TypeId).Name}' к типу '{store.TypeById(childVersion.TypeId).Name}' не допустима");
        }

        var created = new LinkRecord
        {
            Id = store.NextId(),
            ParentId = parentVersion.Id,
            ChildId = childVersion.Id,
            LinkTypeId = linkType.Id,
            MinQuantity = body.MinQuantity,
            MaxQuantity = body.MaxQuantity,
            Order = store.NextLinkOrder(parentVersion.Id, linkType.Id)
        };
        store.Links.Add(created);
        PlmStore.Touch(parentVersion, user);
        return created.Id;
    }
}
