using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.ComplexValues;

namespace Welletec.Vertical.Core
{
    public class TechTaggedTextLinkResolver : ITechTaggedTextLinkResolver
    {
        #region Поля.

        private readonly ITechDataRepository _Repository;

        /// <summary>
        /// Name of the object type that marks parameter objects; GetParametersDictionary keeps only
        /// linked objects that are instances of it.
        /// </summary>
        [TechConstant] private readonly string _COMMON_PARAMETR_TYPE = string.Empty;

        /// <summary>
        /// Name of the attribute type whose value gives a parameter object its name, which is the
        /// key that link text is matched against.
        /// </summary>
        [TechConstant] private readonly string _COMMON_NAME_PARAM_ATTR = string.Empty;

        #endregion

        #region Конструкторы.

        public TechTaggedTextLinkResolver(ITechDataRepository repository)
        {
            // Stored before the constants are filled, because that call reads the model through
            // _Repository.
            _Repository = repository;

            // Заполняем значения полей констант, пропечатанных атрибутом TechConstantAttribute.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
        }

        #endregion

        #region Реализация ITechTaggedTextLinkResolver.
        
        public async Task<string> Resolve(string taggedText, ITechObject source, CancellationToken cancellationToken)
        {
            // Defaults are format "T", which has no "S" so tags are kept, and no non-breaking
            // grouping.
            return await Resolve(taggedText, source, "T", false, cancellationToken);
        }
        
        public async Task<string> Resolve(string taggedText, ITechObject source, string format, CancellationToken cancellationToken)
        {
            return await Resolve(taggedText, source, format, false, cancellationToken);
        }

        public async Task<string> Resolve(string taggedText, ITechObject source, string format, bool addUnbreakable, CancellationToken cancellationToken)
        {
            // Each public call starts with an empty path set, so the cycle guard covers only the
            // recursion of this one call.
            return await Resolve(new HashSet<int>(), taggedText, source, format, addUnbreakable, cancellationToken);
        }

        #endregion

        #region Методы.

        /// <summary>
        /// Strips formatting. Runs lose font, size, colour and style, then every element that is
        /// not a content element is removed, except unbreakable-space decorators when
        /// removeUnbreakable is false. Links still present become plain runs of their link text.
        /// </summary>
        private static string RemoveTags(string text, bool removeUnbreakable)
        {
            var taggedText = TaggedText.Parse(text);

            foreach (var textRun in taggedText.Elements.OfType<TaggedTextRun>())
            {
                textRun.FontFamily = string.Empty;
                textRun.FontSize = 0.0;
                textRun.ForegroundColor = 0;
                textRun.IsBold = false;
                textRun.IsItalic = false;
                textRun.IsSubscript = false;
                textRun.IsSuperscript = false;
                textRun.IsUnderline = false;
            }

            taggedText.Elements.RemoveAll(element =>
                !(element is TaggedTextContentElement) &&
                (removeUnbreakable || !(element is TaggedTextDecorator) ||
                 ((TaggedTextDecorator) element).Shape != TaggedTextDecoratorShape.UnbreakableSpace));

            var result = new TaggedText();

            foreach (var element in taggedText.Elements)
            {
                // Links are rebuilt as runs, so only their text, not the link target, reaches the
                // result.
                if (element is TaggedTextLink link)
                {
                    result.Elements.Add(new TaggedTextRun {Text = link.Text});
                }
                else
                {
                    result.Elements.Add(element);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Parses the text, collects the source's parameters once, then replaces each link in
        /// place. Nested resolution calls pass the same objectsIds set down.
        /// </summary>
        private async Task<string> Resolve(HashSet<int> objectsIds, string taggedText, ITechObject source, string format, bool addUnbreakable, CancellationToken cancellationToken)
        {
            // An object already on the current resolution path gives empty text; the object is
            // removed from the set on return, so separate branches may reference it again.
            if (objectsIds.Contains(source.Id))
            {
                return string.Empty;
            }

            objectsIds.Add(source.Id);

            var parsedTaggedText = TaggedText.Parse(taggedText);

            var parameters = await GetParametersDictionary(source, cancellationToken);

            // Walking from the end means that removing a link and inserting one or three elements
            // at its index never shifts the elements still to visit, which all lie at lower
            // indexes.
            for (var index = parsedTaggedText.Elements.Count - 1; index >= 0; index--)
            {
                if (!(parsedTaggedText.Elements[index] is TaggedTextLink link))
                {
                    continue;
                }

                // The link is removed before any lookup, so a link that matches no parameter and
                // no element simply disappears from the output.
                parsedTaggedText.Elements.Remove(link);

                // Parameter names win over URI parsing: a link text that is both a parameter name
                // and a vertical URI uses the parameter. Parameter text is not resolved further.
                if (parameters != null && parameters.TryGetValue(link.Text, out var parameterObject))
                {
                    var text = await parameterObject.ToStringAsync(format);
                    
                    if (addUnbreakable)
                    {
                        AddUnbreakable(parsedTaggedText, index, text);
                    }
                    else
                    {
                        parsedTaggedText.Elements.Insert(index, new TaggedTextRun { Text = text });
                    }
                    continue;
                }

                // Если тег не является именем параметра, то обрабатываем тег vertical:.

                var techUri = new TechUri(link.Text);
                // Links with another scheme, and link text that does not parse, end here with
                // nothing inserted.
                if (techUri.Source != "vertical")
                {
                    continue;
                }

                // Returns null for an unknown entity or for missing or non-numeric arguments. Null
                // matches no case below, so the link is dropped.
                var techElement = await FindTechElementByUri(techUri, cancellationToken);

                switch (techElement)
                {
                    case ITechObject techObject:
                        {
                            // Object text comes without the format. It is resolved again only when
                            // it contains links, with the referenced object as source; if that
                            // object is already on the path, the text becomes empty.
                            var text = await techObject.ToStringAsync();
                            if (TaggedText.Parse(text).Elements.Any(item => item is TaggedTextLink))
                            {
                                text = await Resolve(objectsIds, text, techObject, format, addUnbreakable,
                                    cancellationToken);
                            }

                            parsedTaggedText.Elements.Insert(index, new TaggedTextRun {Text = text});
                            break;
                        }
                    case ITechObjectAttribute objectAttribute:

                        // Non-breaking grouping only for plain values; link and null values go
                        // through resolution, recursive when they contain links, so that their
                        // nested tags are expanded.
                        if (addUnbreakable &&
                            objectAttribute.ObjectTypeAttribute.AttributeType.ValueType != ComplexValueType.Link &&
                            objectAttribute.ObjectTypeAttribute.AttributeType.ValueType != ComplexValueType.Null)
                        {
                            // Plain values use the formatted string and are wrapped by
                            // AddUnbreakable.
                            AddUnbreakable(parsedTaggedText, index, objectAttribute.Value?.ToString(format));
                        }
                        else
                        {
                            // This branch uses ToString without a format, and a null Value becomes
                            // empty text. Nested links resolve against the attribute's owning
                            // object.
                            var text = objectAttribute.Value?.ToString() ?? string.Empty;
                            if (TaggedText.Parse(text).Elements.Any(item => item is TaggedTextLink))
                            {
                                text = await Resolve(objectsIds, text,
                                    objectAttribute.Object, format, addUnbreakable, cancellationToken);
                            }

                            parsedTaggedText.Elements.Insert(index, new TaggedTextRun {Text = text});
                        }

                        break;
                    case ITechObjectsLink objectsLink:
                        {
                            // A link is rendered as its second object, which also becomes the
                            // source for nested links.
                            var text = await objectsLink.Object2.ToStringAsync();

                            if (TaggedText.Parse(text).Elements.Any(item => item is TaggedTextLink))
                            {
                                text = await Resolve(objectsIds, text, objectsLink.Object2, format, addUnbreakable, cancellationToken);
                            }

                            parsedTaggedText.Elements.Insert(index, new TaggedTextRun { Text = text });
                            break;
                        }
                    case ITechObjectsLinkAttribute linkAttribute:

                        // Same rule as for object attributes: non-breaking grouping applies only
                        // to values that are neither of link nor of null type.
                        if (addUnbreakable && linkAttribute.ObjectsTypesLinkAttribute.AttributeType.ValueType != ComplexValueType.Link &&
                            linkAttribute.ObjectsTypesLinkAttribute.AttributeType.ValueType != ComplexValueType.Null)
                        {
                            AddUnbreakable(parsedTaggedText, index, linkAttribute.Value?.ToString(format));
                        }
                        else
                        {
                            var text = linkAttribute.Value?.ToString() ?? string.Empty;
                            if (TaggedText.Parse(text).Elements.Any(item => item is TaggedTextLink))
                            {
                                // Nested links in a link attribute resolve against the link's
                                // second object.
                                text = await Resolve(objectsIds, text,
                                    linkAttribute.Link.Object2, format, addUnbreakable, cancellationToken);
                            }
                            parsedTaggedText.Elements.Insert(index, new TaggedTextRun { Text = text });
                        }

                        break;
                }
            }

            objectsIds.Remove(source.Id);

            var result = parsedTaggedText.ToString();

            // The format check is case-sensitive. RemoveTags keeps unbreakable-space decorators
            // only when addUnbreakable is true, so grouping added above survives stripping.
            return format.Contains("S") ? RemoveTags(result, !addUnbreakable) : result;
        }

        /// <summary>
        /// Maps parameter names to parameter objects among the distinct targets of the source's
        /// direct links. An empty map comes back when source is null, nothing is linked, no target
        /// is a parameter, or the name attribute type is unknown.
        /// </summary>
        private async Task<Dictionary<string, ITechObject>> GetParametersDictionary(ITechObject source,
            CancellationToken cancellationToken)
        {
            var result = new Dictionary<string, ITechObject>();

            if (source == null)
            {
                return result;
            }

            // The null-conditional chain turns a null link collection into a null sequence, which
            // the check below handles.
            var linkedObjects = (await source.Links
                .GetAllByDirection(TechObjectsTypesLinkDirection.Direct, cancellationToken))?
                .Select(link => link.Object2).Distinct();

            var parametersObjects = linkedObjects
                ?.Where(obj => obj.IsInstanceOf(_COMMON_PARAMETR_TYPE))
                .ToList();

            var nameAttributesType = _Repository.Model.AttributesTypes.GetByName(_COMMON_NAME_PARAM_ATTR);

            if (nameAttributesType == null || parametersObjects == null || !parametersObjects.Any())
            {
                return result;
            }

            // Names of all parameter objects are fetched in one batch call rather than per object.
            var attributesValues = await _Repository.BatchOperations.GetObjectsAttributesValues(parametersObjects,
                new[] { nameAttributesType }, cancellationToken);

            if (attributesValues == null)
            {
                return result;
            }

            foreach (var attributesValue in attributesValues)
            {
                var name = attributesValue.Value?.ToString();
                if (!string.IsNullOrEmpty(name))
                {
                    // Add throws ArgumentException if two parameter objects carry the same name.
                    // Empty or null names are skipped.
                    result.Add(name, attributesValue.Object);
                }
            }

            return result;
        }

        private async Task<object> FindTechElementByUri(TechUri uri, CancellationToken cancellationToken)
        {
            if (uri == null)
            {
                throw new System.ArgumentNullException(nameof(uri));
            }

            // A URI of another scheme throws here rather than returning null.
            if (uri.Source != "vertical")
            {
                throw new System.ArgumentException("Ссылка не указывает на элемент данных технологии.");
            }

            switch (uri.Entity)
            {
                case "object":
                    if (!uri.Arguments.ContainsKey("id"))
                    {
                        return null;
                    }

                    if (!int.TryParse(uri.Arguments["id"], out var objectId))
                    {
                        return null;
                    }

                    return await _Repository.Objects.GetById(objectId, cancellationToken);
                // Needs a numeric objectid and a non-empty name; a missing object or attribute
                // name yields null.
                case "objectattribute":
                    if (!uri.Arguments.ContainsKey("objectid"))
                    {
                        return null;
                    }

                    if (!int.TryParse(uri.Arguments["objectid"], out var oaObjectId))
                    {
                        return null;
                    }

                    var techObject = await _Repository.Objects.GetById(oaObjectId, cancellationToken);
                    if (techObject == null)
                    {
                        return null;
                    }

                    if (!uri.Arguments.TryGetValue("name", out var attributeName) ||
                        string.IsNullOrEmpty(attributeName))
                    {
                        return null;
                    }

                    return await techObject.Attributes.GetByName(attributeName, cancellationToken);
                case "link":
                    if (!uri.Arguments.ContainsKey("id"))
                    {
                        return null;
                    }

                    if (!int.TryParse(uri.Arguments["id"], out var ObjectsLinkId))
                    {
                        return null;
                    }

                    return await _Repository.ObjectsLinks.GetById(ObjectsLinkId, cancellationToken);

                // Same pattern as objectattribute, with linkid selecting the link whose attributes
                // are searched.
                case "linkattribute":
                    if (!uri.Arguments.ContainsKey("linkid"))
                    {
                        return null;
                    }

                    if (!int.TryParse(uri.Arguments["linkid"], out var olaObjectsLinkId))
                    {
                        return null;
                    }

                    var link = await _Repository.ObjectsLinks.GetById(olaObjectsLinkId, cancellationToken);

                    if (link == null)
                    {
                        return null;
                    }

                    if (!uri.Arguments.TryGetValue("name", out var linkAttributeName) ||
                        string.IsNullOrEmpty(linkAttributeName))
                    {
                        return null;
                    }

                    return await link.Attributes.GetByName(linkAttributeName, cancellationToken);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Добавляет неразрывный пробел в разобранный текст.
        /// </summary>
        private static void AddUnbreakable(TaggedText parsedTaggedText, int index, string text)
        {
            // Three inserts at the same index push earlier ones right, so the final order is begin
            // decorator, run, end decorator, the reverse of the insert order.
            parsedTaggedText.Elements.Insert(index, new TaggedTextDecorator
            {
                IsBegin = false,
                Shape = TaggedTextDecoratorShape.UnbreakableSpace
            });

            parsedTaggedText.Elements.Insert(index, new TaggedTextRun {Text = text});

            parsedTaggedText.Elements.Insert(index, new TaggedTextDecorator
            {
                IsBegin = true,
                Shape = TaggedTextDecoratorShape.UnbreakableSpace
            });
        }

        #endregion
    }
}
