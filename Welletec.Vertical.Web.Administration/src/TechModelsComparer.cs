/*
 * Compares two technology models and builds a tree of differences, or returns null when nothing
 * differs. CompareModels is the entry point. It first records object types that exist only in the
 * second model as wholly new entries. It then runs CompareTypes on each pair of types matched by
 * name, and after that compares attribute types, marker types, numerators, constants and global
 * functions. The helpers share one convention: each returns null instead of an empty collection,
 * so callers test for null to learn whether a section changed. CompareMarkersTypes has to run
 * after the object type differences are filled in, because it gathers marker names from them.
 */
using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Vertical.Loodsman;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welletec.Vertical.Web.Administration
{
    /// <summary>
    /// Класс для сравнения элементов технологических моделей
    /// </summary>
    internal static partial class TechModelsComparer
    {
        /// <summary>
        /// Сравнение двух моделей
        /// </summary>
        /// <param name="firstModel">Первая модель</param>
        /// <param name="secondModel">Вторая модель</param>
        /// <returns>Результат сравнения</returns>
        internal static TechModelsDiff CompareModels(ITechModel firstModel, ITechModel secondModel)
        {
            // Each section of the result stays null until a difference is found; the final test
            // for an all-null result depends on that.
            var modelsDiff = new TechModelsDiff();
            //Поиск новых типов
            var addedObjectTypes = secondModel.ObjectsTypes.Where(item => firstModel.ObjectsTypes.GetByName(item.Name) == null);
            // Types are matched by name only. A name present in both models is handled by the loop
            // below instead of being treated as new.
            if (addedObjectTypes != null && addedObjectTypes.Any())
            {
                // For a new type every element counts as a difference, so each list holds
                // everything the type has rather than a change. This assignment sets the property
                // before the loop below, which only appends to it.
                modelsDiff.ObjectsTypesDiff = addedObjectTypes.Select(item =>
                {
                    var diff = new TechObjectTypesDiff();
                    diff.ObjectTypeName = item.Name;
                    // Every attribute group name of the new type is listed.
                    diff.AttributesGroupsDiff = item.Decoration.AttributesGroups.Select(group => group.Name).ToList();
                    // Every attribute name is put in the variative options list, so a new type
                    // reports all of its attributes there.
                    diff.AttributesVariativeOptionsDiff = item.Attributes.Select(attr => attr.AttributeType.Name).ToList();
                    // Only attributes that carry markers get an entry, keyed by attribute type
                    // name. ToDictionary throws if two such attributes share a name.
                    diff.AttributesMarkersDiff = item.Attributes.Where(attr => attr.Markers.Any()).ToDictionary(attr => attr.AttributeType.Name, attr => attr.Markers.Select(mark => mark.Type.Name).ToList());
                    // Outgoing forward links of the new type are taken from the second model by
                    // Id, not by name as in CompareTypes. Only links with markers are kept, keyed
                    // by the link object itself.
                    diff.DirectLinksMarkersDiff = secondModel.ObjectsTypesLinks.Where(link => link.ObjectType1.Id == item.Id && link.Direction == TechObjectsTypesLinkDirection.Forward && link.Markers.Any()).ToDictionary(link => link, link => link.Markers.Select(mark => mark.Type.Name).ToList());
                    // Incoming reverse links are kept only if their decoration differs from the
                    // plain look: italic, bold, an icon, or a non-empty foreground.
                    diff.ReverseLinksDecorationsDiff = secondModel.ObjectsTypesLinks.Where(link => link.ObjectType2.Id == item.Id && link.Direction == TechObjectsTypesLinkDirection.Reverse && (link.Decoration.IsItalic || link.Decoration.IsBold || link.Decoration.Icon != null || !string.IsNullOrEmpty(link.Decoration.Foreground))).ToList();
                    diff.FunctionsDiff = item.Functions.Select(function => function.Name).ToList();
                    // With no counterpart to compare against, a function counts as similar only
                    // when its body is null or empty, so a new type with a ToString body is
                    // flagged.
                    diff.IsToStringFuncSimilar = string.IsNullOrEmpty(item.ToStringFunction.Body);
                    diff.IsVerifyFuncSimilar = string.IsNullOrEmpty(item.VerifyFunction.Body);
                    // Always false, so every new type is reported as having different variative
                    // options.
                    diff.IsVariativeOptionsSimilar = false;
                    // These marker type names are later merged by CompareMarkersTypes into the
                    // model-level list of marker types.
                    diff.MarkersDiff = item.Markers.Select(mark => mark.Type.Name).ToList();
                    return diff;
                })?.ToList();
            }
            //Проход по типам в старой модели
            foreach (var type in firstModel.ObjectsTypes)
            {
                //Поиск соответствующего типа
                var newType = secondModel.ObjectsTypes.GetByName(type.Name);
                //Если соответствующий тип найден
                if (newType != null)
                {
                    //Сравнение типов
                    var typeDiff = CompareTypes(type, newType);
                    //Если различия найдены
                    if (typeDiff != null)
                    {
                        //Если различия по типам еще не найдены
                        if (modelsDiff.ObjectsTypesDiff == null)
                        {
                            //Инициализация списка различий по типам
                            modelsDiff.ObjectsTypesDiff = new List<TechObjectTypesDiff>();
                        }
                        // Changed types are appended after the new ones, in the first model's
                        // order. Types present only in the first model produce no entry anywhere.
                        modelsDiff.ObjectsTypesDiff.Add(typeDiff);
                    }
                }
            }
            //Сравнение атрибутов
            modelsDiff.AttributesDiff = CompareAttributes(firstModel.AttributesTypes, secondModel.AttributesTypes);
            //Сравнение типов маркеров
            modelsDiff.MarkersDiff = CompareMarkersTypes(firstModel.MarkersTypes, secondModel.MarkersTypes, modelsDiff);
            //Сравнение нумераторов
            modelsDiff.NumeratorsDiff = CompareNumerators(firstModel.Numerators, secondModel.Numerators);
            //Сравнение констант
            modelsDiff.ConstantsDiff = CompareConstants(firstModel.Constants, secondModel.Constants);
            //Сравнение функций
            modelsDiff.FunctionsDiff = CompareGlobalFunctions(firstModel.Functions, secondModel.Functions);
            //Если все значения отлчиий нулевые, то возвращается null
            if (modelsDiff.ObjectsTypesDiff == null && modelsDiff.AttributesDiff == null &&
                modelsDiff.MarkersDiff == null && modelsDiff.NumeratorsDiff == null &&
                modelsDiff.ConstantsDiff == null && modelsDiff.FunctionsDiff == null)
            {
                // Null stands for "no section found any difference", so an empty diff object is
                // never returned.
                return null;
            }
            return modelsDiff;
        }

        /// <summary>
        /// Сравнение двух типов объектов
        /// </summary>
        /// <param name="firstType">Первый тип</param>
        /// <param name="secondType">Второй тип</param>
        /// <returns>Результат сравнения</returns>
        private static TechObjectTypesDiff CompareTypes(ITechObjectType firstType, ITechObjectType secondType)
        {
            // Fills every section for one pair of same-named types, then returns the record only
            // if some section shows a difference, otherwise null. Differences are measured from
            // the first toward the second: elements only in the second count as added, while
            // several sections ignore elements that exist only in the first.
            var objectTypesResult = new TechObjectTypesDiff();
            // The name is taken from the first type. Because types are matched by name, it equals
            // the second type's name.
            objectTypesResult.ObjectTypeName = firstType.Name;
            //Проверка функции ToString
            objectTypesResult.IsToStringFuncSimilar = firstType.ToStringFunction.Body.Equals(secondType.ToStringFunction.Body);
            //Проверка функции Verify
            objectTypesResult.IsVerifyFuncSimilar = firstType.VerifyFunction.Body.Equals(secondType.VerifyFunction.Body);
            //Сравнение маркеров
            objectTypesResult.MarkersDiff = CompareMarkers(firstType.Markers, secondType.Markers);
            //Вариативные опции
            objectTypesResult.IsVariativeOptionsSimilar = !CompareVariativeOptions(firstType.VariativeTechnologyOptions,
                secondType.VariativeTechnologyOptions);
            //Группы атрибутов
            objectTypesResult.AttributesGroupsDiff = CompareAttributesGroups(firstType.Decoration.AttributesGroups, secondType.Decoration.AttributesGroups);
            //Проход по атрибутам типа 1
            foreach (var attr in firstType.Attributes)
            {
                // Attributes are matched by attribute type name. An attribute found on only one
                // side is not reported in either of the two attribute maps below.
                var secondAttr = secondType.Attributes.GetByName(attr.AttributeType.Name);
                //Если такой атрибут существует в новой модели
                if (secondAttr != null)
                {
                    //Сравнение маркеров атрибута типа 1
                    var attrMarkersResult = CompareMarkers(attr.Markers, secondAttr.Markers);
                    // CompareMarkers returns null when the marker sets match, so only attributes
                    // with a real change get an entry.
                    if (attrMarkersResult != null)
                    {
                        // The map is created on first use, so it stays null when no attribute
                        // changed, which the closing checks rely on.
                        if (objectTypesResult.AttributesMarkersDiff == null)
                        {
                            objectTypesResult.AttributesMarkersDiff = new Dictionary<string, List<string>>();
                        }
                        // Assigning through the indexer means a repeated attribute name overwrites
                        // its earlier entry instead of throwing.
                        objectTypesResult.AttributesMarkersDiff[attr.AttributeType.Name] = attrMarkersResult;
                    }
                    // True means the Variant CanChange flag differs between the two attributes.
                    // This is the only attribute option checked.
                    if (CompareAttributeVariativeOptions(attr.VariativeTechnologyOptions,
                        secondAttr.VariativeTechnologyOptions))
                    {
                        if (objectTypesResult.AttributesVariativeOptionsDiff == null)
                        {
                            objectTypesResult.AttributesVariativeOptionsDiff = new List<string>();
                        }
                        // Only the attribute name is recorded, not which flag value changed.
                        objectTypesResult.AttributesVariativeOptionsDiff.Add(attr.AttributeType.Name);
                    }
                }
            }
            //Сравнение функций
            objectTypesResult.FunctionsDiff = CompareFunctions(firstType.Functions, secondType.Functions);
            //Сравнение ссылок
            //Связи прямого направления в первом типе
            var firstTypeDirectLinks = firstType.Model.ObjectsTypesLinks.
                Where(link => link.Direction == TechObjectsTypesLinkDirection.Forward && link.ObjectType1.Name == firstType.Name);
            //Связи обратного направления в первом типе
            var firstTypeReverseLinks = firstType.Model.ObjectsTypesLinks.
                Where(link => link.Direction == TechObjectsTypesLinkDirection.Reverse && link.ObjectType2.Name == firstType.Name);
            //Связи прямого направления во втором типе
            var secondTypeDirectLinks = secondType.Model.ObjectsTypesLinks.
                Where(link => link.Direction == TechObjectsTypesLinkDirection.Forward && link.ObjectType1.Name == firstType.Name);
            //Связи обратного направления во втором типе
            var secondTypeReverseLinks = secondType.Model.ObjectsTypesLinks.
                Where(link => link.Direction == TechObjectsTypesLinkDirection.Reverse && link.ObjectType2.Name == firstType.Name);
            //Если сравнение осуществляется двух моделей и связи присутствуют
            if (secondTypeDirectLinks.Any())
            {
                // The four link queries above are lazy and are re-run by each Any and by each
                // comparison call. Direct links are forward links starting at this type; reverse
                // links are reverse links ending at it. Both models are filtered by the first
                // type's name, which equals the second's. When the second model has no such links
                // the section stays null, so links removed entirely are not reported.
                objectTypesResult.DirectLinksMarkersDiff = CompareDirectLinksMarkers(firstTypeDirectLinks, secondTypeDirectLinks);
            }
            //Если сравнение осуществляется двух моделей и связи присутствуют
            if (secondTypeReverseLinks.Any())
            {
                // Uses the same guard as the direct links: reverse link decorations are compared
                // only when the second model has incoming reverse links for this type.
                objectTypesResult.ReverseLinksDecorationsDiff = CompareReverseLinksDecorations(firstTypeReverseLinks, secondTypeReverseLinks);
            }
            //сравнение атрибутов в связях
            //Если сравнение осуществляется двух моделей и связи присутствуют
            if (secondTypeDirectLinks.Any())
            {
                // The attribute-level link comparisons share the direct-link guard, so both stay
                // null when the second model has no outgoing forward links for the type.
                objectTypesResult.DirectLinksAttributesMarkersDiff = CompareDirectLinksAttributesMarkers(firstTypeDirectLinks, secondTypeDirectLinks);
                objectTypesResult.DirectLinksAttributesVariativeOptionsDiff = CompareDirectLinksAttributesVariativeOptions(firstTypeDirectLinks, secondTypeDirectLinks);
            }
            //Если есть различия в функциях или вариативных опциях типа
            if (!objectTypesResult.IsToStringFuncSimilar || !objectTypesResult.IsVerifyFuncSimilar ||
                !objectTypesResult.IsVariativeOptionsSimilar)
            {
                // These checks form a series of early returns: any one false flag or non-null
                // section is enough. A section not listed in these checks cannot by itself make
                // the type count as changed.
                return objectTypesResult;
            }
            //Если есть различия маркеров
            if (objectTypesResult.MarkersDiff != null || objectTypesResult.FunctionsDiff != null)
            {
                return objectTypesResult;
            }
            //Если есть различия в атрибутах
            if (objectTypesResult.AttributesGroupsDiff != null || objectTypesResult.AttributesVariativeOptionsDiff != null ||
                objectTypesResult.AttributesMarkersDiff != null)
            {
                return objectTypesResult;
            }
            //Если есть различия в связях
            if (objectTypesResult.DirectLinksMarkersDiff != null || objectTypesResult.ReverseLinksDecorationsDiff != null)
            {
                return objectTypesResult;
            }
            //Если есть различия в атрибутах связей
            if (objectTypesResult.DirectLinksAttributesMarkersDiff != null || objectTypesResult.DirectLinksAttributesVariativeOptionsDiff != null)
            {
                return objectTypesResult;
            }
            // Null tells CompareModels to leave this pair out of the result.
            return null;
        }

        /// <summary>
        /// Сравнение атрибутов
        /// </summary>
        /// <param name="firstAttributes">Атрибуты первой модели</param>
        /// <param name="secondAttributes">Атрибуты второй модели</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareAttributes(ITechAttributeTypeEnumeration firstAttributes, ITechAttributeTypeEnumeration secondAttributes)
        {
            // Only attribute types of the second model whose value type is in this set are
            // examined. Attributes of any other value type are never reported, whatever changes
            // about them.
            var result = new List<string>();
            var blobValueTypes = new HashSet<ComplexValueType>
            {
                ComplexValueType.Image,
                ComplexValueType.ByteArrayBlob,
                ComplexValueType.TmpBlob,
                ComplexValueType.Milestone,
                ComplexValueType.GroupedTable,
                ComplexValueType.BarCode,
                ComplexValueType.TextBlob,
                ComplexValueType.Miniature,
                ComplexValueType.InkObject,
                ComplexValueType.Economy,
                ComplexValueType.Description
            };

            var attributesToCheck = secondAttributes.Where(item => blobValueTypes.Contains(item.ValueType));
            foreach (var newAttribute in attributesToCheck)
            {
                var oldAttribute = firstAttributes.GetByName(newAttribute.Name);
                // For example, if "Photo" is Image in the second model and TextBlob in the first,
                // the value types differ and it is listed. If the first model lacks "Photo", it is
                // listed too. Attributes removed from the second model are not seen, because only
                // the second model's attributes are looped over.
                if (oldAttribute == null || newAttribute.ValueType != oldAttribute.ValueType)
                {
                    result.Add(newAttribute.Name);
                }
            }
            // Null instead of an empty list signals "no change" to CompareModels.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение типов маркеров
        /// </summary>
        /// <param name="firstMarkersTypes">Типы маркеров первой модели</param>
        /// <param name="secondMarkersTypes">Типы маркеров второй модели</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareMarkersTypes(ITechMarkerTypeEnumeration firstMarkersTypes, ITechMarkerTypeEnumeration secondMarkersTypes, TechModelsDiff modelsDiff)
        {
            // The result collects three groups in order. First come marker types added in the
            // second model, then existing ones whose value type or IsSystem flag changed, then
            // names of marker types used by changed markers anywhere in the object type
            // differences.
            List<string> result = new List<string>();
            var addedMarkerTypes = secondMarkersTypes.Where(
                    secondMarkerType => !firstMarkersTypes.Select(markerType => markerType.Name).Contains(secondMarkerType.Name));
            if (addedMarkerTypes != null && addedMarkerTypes.Any())
            {
                result.AddRange(addedMarkerTypes.Select(markerType => markerType.Name));
            }

            // Null entries in the first enumeration are skipped. Marker types present only in the
            // first model are not listed.
            foreach (var firstMarkerType in firstMarkersTypes)
            {
                if (firstMarkerType != null)
                {
                    var secondMarkerType = secondMarkersTypes.GetByName(firstMarkerType.Name);
                    if (secondMarkerType != null)
                    {
                        var valueType = firstMarkerType.ValueType;
                        // Changes to any other marker type property do not put it on the list.
                        if (!valueType.Equals(secondMarkerType.ValueType) || (firstMarkerType.IsSystem != secondMarkerType.IsSystem))
                        {
                            result.Add(firstMarkerType.Name);
                        }
                    }
                }
            }
            // From here the list also takes marker names gathered in ObjectsTypesDiff, which is
            // why CompareModels calls this only after filling that list. If modelsDiff or its list
            // is null, the ?. chain yields null and these steps are skipped. For example, if type
            // "Part" gained a marker of the unchanged type "Mass", "Mass" still ends up here.
            var typesWithAddedMarkers = modelsDiff?.ObjectsTypesDiff?.
                Where(item =>
                {
                    if (item.MarkersDiff != null) return item.MarkersDiff.Any();
                    return false;
                });
            if (typesWithAddedMarkers != null && typesWithAddedMarkers.Any())
            {
                var newMarkers = typesWithAddedMarkers.Select(item => item.MarkersDiff);
                foreach (var markersDiff in newMarkers)
                {
                    // The filter is evaluated while AddRange enumerates it, so it checks against
                    // the list as it grows. A name already present, or repeated within the same
                    // list, is added only once.
                    var markersToAdd = markersDiff?.Where(item => !result.Contains(item));
                    if ((markersToAdd != null && markersToAdd.Any()))
                    {
                        result.AddRange(markersToAdd);
                    }
                }
            }
            // Attribute marker maps hold, for each attribute name, the marker type names that
            // changed; only the values are used here.
            var attrsWithAddedMarkers = modelsDiff?.ObjectsTypesDiff?.
                Where(item =>
                {
                    if (item.AttributesMarkersDiff != null) return item.AttributesMarkersDiff.Any();
                    return false;
                });
            if (attrsWithAddedMarkers != null && attrsWithAddedMarkers.Any())
            {
                var attrMarkers = attrsWithAddedMarkers.Select(item => item.AttributesMarkersDiff);
                if (attrMarkers != null && attrMarkers.Any())
                {
                    foreach (var attrMarkersDiff in attrMarkers)
                    {
                        if (attrMarkersDiff != null)
                        {
                            foreach (var attrMarkerDiff in attrMarkersDiff)
                            {
                                var attrMarkersToAdd = attrMarkerDiff.Value?.Where(item => !result.Contains(item));
                                if ((attrMarkersToAdd != null && attrMarkersToAdd.Any()))
                                {
                                    result.AddRange(attrMarkersToAdd);
                                }
                            }
                        }
                    }
                }
            }
            // Direct link marker maps are keyed by link objects; only their lists of marker type
            // names are merged.
            var directLinksWithAddedMarkers = modelsDiff?.ObjectsTypesDiff?.
                Where(item =>
                {
                    if (item.DirectLinksMarkersDiff != null) return item.DirectLinksMarkersDiff.Any();
                    return false;
                });
            if (directLinksWithAddedMarkers != null && directLinksWithAddedMarkers.Any())
            {
                var directLinksMarkers = directLinksWithAddedMarkers.Select(item => item.DirectLinksMarkersDiff);
                if (directLinksMarkers != null)
                {
                    foreach (var directLinksMarkersDiff in directLinksMarkers)
                    {
                        if (directLinksMarkersDiff != null)
                        {
                            foreach (var directLinksMarkerDiff in directLinksMarkersDiff)
                            {
                                var attrMarkersToAdd = directLinksMarkerDiff.Value?.Where(item => !result.Contains(item));
                                if ((attrMarkersToAdd != null && attrMarkersToAdd.Any()))
                                {
                                    result.AddRange(attrMarkersToAdd);
                                }
                            }
                        }
                    }
                }
            }
            // Link attribute markers are nested two levels deep: link, then attribute name, then
            // marker type names. Only the innermost lists are merged.
            var directLinksAttrWithAddedMarkers = modelsDiff?.ObjectsTypesDiff?.
                Where(item =>
                {
                    if (item.DirectLinksAttributesMarkersDiff != null) return item.DirectLinksAttributesMarkersDiff.Any();
                    return false;
                });
            if (directLinksAttrWithAddedMarkers != null && directLinksAttrWithAddedMarkers.Any())
            {
                var directLinksAttrMarkers = directLinksAttrWithAddedMarkers.Select(item => item.DirectLinksAttributesMarkersDiff);
                if (directLinksAttrMarkers != null)
                {
                    foreach (var directLinksAttrMarkersDiff in directLinksAttrMarkers)
                    {
                        if (directLinksAttrMarkersDiff != null)
                        {
                            foreach (var directLinksAttrMarkerDiff in directLinksAttrMarkersDiff)
                            {
                                if (directLinksAttrMarkerDiff.Value != null)
                                {
                                    foreach (var directLinksAttrAttrMarkerDiff in directLinksAttrMarkerDiff.Value)
                                    {
                                        var directLinksAttrMarkersToAdd = directLinksAttrAttrMarkerDiff.Value?.Where(item => !result.Contains(item));
                                        if ((directLinksAttrMarkersToAdd != null && directLinksAttrMarkersToAdd.Any()))
                                        {
                                            result.AddRange(directLinksAttrMarkersToAdd);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null instead of an empty list means no marker type needs reporting.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение нумераторов
        /// </summary>
        /// <param name="firstNumerators">Нумераторы первой модели</param>
        /// <param name="secondNumerators">Нумераторы ыторой модели</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareNumerators(ITechNumeratorEnumeration firstNumerators, ITechNumeratorEnumeration secondNumerators)
        {
            // Lists numerators added in the second model, plus existing numerators where any
            // compared property or parameter differs. Numerators present only in the first model
            // are not reported.
            var result = new List<string>();
            var addedNumerators = secondNumerators.Where(secondNumerator => !firstNumerators.Select(numerator => numerator.Name).Contains(secondNumerator.Name));
            if (addedNumerators != null && addedNumerators.Any())
            {
                result.AddRange(addedNumerators.Select(numerator => numerator.Name));
            }
            foreach (var firstNumeratorType in firstNumerators)
            {
                if (firstNumeratorType != null)
                {
                    var secondNumerator = secondNumerators.GetByName(firstNumeratorType.Name);
                    if (secondNumerator != null)
                    {
                        // Parent is compared by name, the function by its body text. Any one
                        // differing property reports the numerator. Parameters are checked one by
                        // one only when all of these match, including the parameter count.
                        if (firstNumeratorType.DisplayName != secondNumerator.DisplayName ||
                            firstNumeratorType.Description != secondNumerator.Description ||
                            firstNumeratorType.Parent.Name != secondNumerator.Parent.Name ||
                            firstNumeratorType.Start != secondNumerator.Start ||
                            firstNumeratorType.Length != secondNumerator.Length ||
                            firstNumeratorType.Step != secondNumerator.Step ||
                            firstNumeratorType.Function.Body != secondNumerator.Function.Body ||
                            firstNumeratorType.Parameters.Count != secondNumerator.Parameters.Count)
                        {
                            result.Add(firstNumeratorType.Name);
                        }
                        else
                        {
                            // Each first-model parameter needs some second-model parameter with
                            // the same attribute name whose link types and children are all named
                            // in the first parameter. The containment runs one way: first {A, B}
                            // against second {A} counts as a match, because every link type of the
                            // second is in the first.
                            foreach (var param in firstNumeratorType.Parameters)
                            {
                                if (!secondNumerator.Parameters.Any(
                                    item => item.LinkTypes.All(link => param.LinkTypes.Contains(link.Name)) &&
                                    item.Children.All(child => param.Children.Contains(child.Name)) &&
                                    item.Attribute.Name == param.Attribute.Name))
                                {
                                    result.Add(firstNumeratorType.Name);
                                    // Stops at the first unmatched parameter so the numerator name
                                    // is added once.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Null when no numerator was added or changed.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение констант
        /// </summary>
        /// <param name="firstConstants">Константы первой модели</param>
        /// <param name="secondConstants">Константы второй модели</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareConstants(ITechConstantEnumeration firstConstants, ITechConstantEnumeration secondConstants)
        {
            // Lists constants added in the second model, plus constants present in both whose
            // group, display name, description or value differ. Constants present only in the
            // first model are not listed.
            var result = new List<string>();
            var addedConstants = secondConstants.Where(secondConstant => !firstConstants.Select(constant => constant.Name).Contains(secondConstant.Name));
            if (addedConstants != null && addedConstants.Any())
            {
                result.AddRange(addedConstants.Select(constant => constant.Name));
            }
            foreach (var firstConstantType in firstConstants)
            {
                var secondConstant = secondConstants.GetByName(firstConstantType.Name);

                if (secondConstant != null)
                {
                    if (firstConstantType.GroupName != secondConstant.GroupName ||
                        firstConstantType.DisplayName != secondConstant.DisplayName ||
                        firstConstantType.Description != secondConstant.Description ||
                        firstConstantType.Value != secondConstant.Value)
                    {
                        result.Add(firstConstantType.Name);
                    }
                }
            }
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение глобальных функций
        /// </summary>
        /// <param name="firstFunctions">Глобальные функции первой модели</param>
        /// <param name="secondFunctions">Глобальные функции второй модели</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareGlobalFunctions(ITechGlobaltFunctionEnumeration firstFunctions, ITechGlobaltFunctionEnumeration secondFunctions)
        {
            // Entries of these enumerations wrap a function, so names and compared properties are
            // read from the inner Function.
            var result = new List<string>();
            var addedFunctions = secondFunctions.Where(secondFunc => !firstFunctions.Select(function => function.Function.Name).Contains(secondFunc.Function.Name));
            if (addedFunctions != null && addedFunctions.Any())
            {
                result.AddRange(addedFunctions.Select(function => function.Function.Name));
            }
            foreach (var firstFunction in firstFunctions.Select(item => item.Function))
            {
                // GetByName returns the wrapper, and the ?. yields null when it is missing, so
                // functions present only in the first model are skipped.
                var secondFunction = secondFunctions.GetByName(firstFunction.Name)?.Function;
                if (secondFunction != null)
                {
                    // Any one of the five properties differing reports the function under its
                    // name.
                    if (firstFunction.Description != secondFunction.Description ||
                        firstFunction.DisplayName != secondFunction.DisplayName ||
                        firstFunction.ReturnType != secondFunction.ReturnType ||
                        firstFunction.Body != secondFunction.Body ||
                        firstFunction.Signature != secondFunction.Signature)
                    {
                        result.Add(firstFunction.Name);
                    }
                }
            }
            // Null when no global function was added or changed.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение маркеров
        /// </summary>
        /// <param name="firstMarkers">Маркеры первого элемента</param>
        /// <param name="secondMarkers">Маркеры - второго элемента</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareMarkers(ITechMarkerEnumeration firstMarkers, ITechMarkerEnumeration secondMarkers)
        {
            // Markers are matched by their type name. Unlike the other comparisons, this one
            // reports in both directions: markers added in the second model, and markers of the
            // first that are missing from the second or changed.
            var result = new List<string>();
            var addedMarkers = secondMarkers.Where(secondMarker => !firstMarkers.Select(marker => marker.Type.Name).Contains(secondMarker.Type.Name));
            if (addedMarkers != null && addedMarkers.Any())
            {
                result.AddRange(addedMarkers.Select(marker => marker.Type.Name));
            }
            foreach (var firstMarker in firstMarkers)
            {
                if (firstMarker != null)
                {
                    var secondMarker = secondMarkers.GetByName(firstMarker.Type.Name);
                    if (secondMarker != null)
                    {
                        // A pair is equal when the value types match and the values are either
                        // both null or have equal ToString text. For example, a null value against
                        // a non-null one is a change.
                        if (firstMarker.Type.ValueType.Equals(secondMarker.Type.ValueType) &&
                            ((firstMarker.Value == null && secondMarker.Value == null) ||
                             (firstMarker.Value != null && secondMarker.Value != null && firstMarker.Value.ToString().Equals(secondMarker.Value.ToString()))))
                        {
                            continue;
                        }
                    }
                    // Reached when the marker has no counterpart or differs, so a removed marker
                    // is reported under its own type name.
                    result.Add(firstMarker.Type.Name);
                }
            }
            // Null lets callers treat the marker sets as equal without checking for an empty list.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение вариативных опций
        /// </summary>
        /// <param name="firstOptions">Опции первого типа</param>
        /// <param name="secondOptions">Опции второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static bool CompareVariativeOptions(ITechObjectTypeVariativeTechnologyOptions firstOptions, ITechObjectTypeVariativeTechnologyOptions secondOptions)
        {
            // True means the options differ, and CompareTypes inverts it to get "similar". Only
            // these four flags are compared.
            return firstOptions.Prototype.CanCreate != secondOptions.Prototype.CanCreate ||
                   firstOptions.Variant.CanCreate != secondOptions.Variant.CanCreate ||
                   firstOptions.Variant.CanChange != secondOptions.Variant.CanChange ||
                   firstOptions.Variant.CanChangeSource != secondOptions.Variant.CanChangeSource;
        }

        /// <summary>
        /// Сравнение вариативных опций атрибутов
        /// </summary>
        /// <param name="firstOptions">Опции первого типа</param>
        /// <param name="secondOptions">Опции второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static bool CompareAttributeVariativeOptions(ITechObjectTypeAttributeVariativeTechnologyOptions firstOptions, ITechObjectTypeAttributeVariativeTechnologyOptions secondOptions)
        {
            // Only Variant CanChange is compared; true means the flag differs.
            return firstOptions.Variant.CanChange != secondOptions.Variant.CanChange;
        }

        /// <summary>
        /// Сравнение декораций
        /// </summary>
        /// <param name="firstDecoration">Первая декорация</param>
        /// <param name="secondDecoration">Вторая декорация</param>
        /// <returns>Результат сравнения</returns>
        private static bool CompareDecorations(ITechModelElementDecoration firstDecoration, ITechModelElementDecoration secondDecoration)
        {
            // True when any of the four decoration properties differs. Only reverse link
            // comparison uses this.
            return firstDecoration.IsItalic != secondDecoration.IsItalic ||
                firstDecoration.IsBold != secondDecoration.IsBold ||
                firstDecoration.Icon != secondDecoration.Icon ||
                firstDecoration.Foreground != secondDecoration.Foreground;
        }

        /// <summary>
        /// Сравнение маркеров связей прямого направления
        /// </summary>
        /// <param name="firstLinks">Связи первого типа</param>
        /// <param name="secondLinks">Связи второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static Dictionary<ITechObjectsTypesLink, List<string>> CompareDirectLinksMarkers(IEnumerable<ITechObjectsTypesLink> firstLinks, IEnumerable<ITechObjectsTypesLink> secondLinks)
        {
            // Direct links are matched across models by link type name plus target type
            // (ObjectType2) name. Added links that carry markers map to all of their marker names;
            // matched links map to the CompareMarkers result. Keys are second-model links in both
            // cases.
            var result = new Dictionary<ITechObjectsTypesLink, List<string>>();
            //Новые связи с маркерами
            var addedLinks = secondLinks.Where(secondLink => !firstLinks.Any(
                    link => link.LinkType.Name == secondLink.LinkType.Name && link.ObjectType2.Name == secondLink.ObjectType2.Name))
                .Where(link => link.Markers.Any());
            if (addedLinks.Any())
            {
                foreach (var addedLink in addedLinks)
                {
                    result[addedLink] = addedLink.Markers.Select(marker => marker.Type.Name).ToList();
                }
            }
            //Проход по связям первого типа
            foreach (var firstLink in firstLinks)
            {
                var secondLink = secondLinks.FirstOrDefault(
                    link => firstLink.LinkType.Name == link.LinkType.Name && firstLink.ObjectType2.Name == link.ObjectType2.Name);
                // If the second link has no markers the pair is skipped, so a link that lost all
                // of its markers produces no entry.
                if (secondLink != null && secondLink.Markers.Any())
                {
                    var markersResult = CompareMarkers(firstLink.Markers, secondLink.Markers);
                    if (markersResult != null && markersResult.Any())
                    {
                        // Assigning through the indexer means a second link matched by two first
                        // links keeps the later result.
                        result[secondLink] = markersResult;
                    }
                }
            }
            // Null when no direct link marker changed.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение декораций связей обратного направления
        /// </summary>
        /// <param name="firstLinks">Связи первого типа</param>
        /// <param name="secondLinks">Связи второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static List<ITechObjectsTypesLink> CompareReverseLinksDecorations(IEnumerable<ITechObjectsTypesLink> firstLinks, IEnumerable<ITechObjectsTypesLink> secondLinks)
        {
            // Reverse links are matched by link type name plus source type (ObjectType1) name.
            // Every added reverse link is listed whatever its decoration, unlike new types in
            // CompareModels, where only decorated links are kept.
            var result = new List<ITechObjectsTypesLink>();
            //Новые связи
            var addedLinks = secondLinks.Where(secondLink => !firstLinks.Any(
                link => link.LinkType.Name == secondLink.LinkType.Name && link.ObjectType1.Name == secondLink.ObjectType1.Name));
            if (addedLinks.Any())
            {
                result.AddRange(addedLinks);
            }
            //Проход по связям первого типа
            foreach (var firstLink in firstLinks)
            {
                var secondLink = secondLinks.FirstOrDefault(
                    link => firstLink.LinkType.Name == link.LinkType.Name && firstLink.ObjectType1.Name == link.ObjectType1.Name);
                // A matched pair is listed when CompareDecorations reports a change, and the
                // second-model link is stored.
                if (secondLink != null && CompareDecorations(firstLink.Decoration, secondLink.Decoration))
                {
                    result.Add(secondLink);
                }
            }
            // Null when nothing was added or redecorated.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение маркеров атрибутов связей прямого направления
        /// </summary>
        /// <param name="firstLinks">Связи первого типа</param>
        /// <param name="secondLinks">Связи второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static Dictionary<ITechObjectsTypesLink, Dictionary<string, List<string>>> CompareDirectLinksAttributesMarkers(IEnumerable<ITechObjectsTypesLink> firstLinks, IEnumerable<ITechObjectsTypesLink> secondLinks)
        {
            // Links are matched the same way as in CompareDirectLinksMarkers, and the result maps
            // link to attribute name to marker type names. Added links are keyed by the
            // second-model link, but matched links are keyed by the first-model link.
            var result = new Dictionary<ITechObjectsTypesLink, Dictionary<string, List<string>>>();
            //Новые связи
            var addedLinks = secondLinks.Where(secondLink => !firstLinks.Any(
                link => link.LinkType.Name == secondLink.LinkType.Name && link.ObjectType2.Name == secondLink.ObjectType2.Name));
            foreach (var addedLink in addedLinks)
            {
                var attrsMarkers = new Dictionary<string, List<string>>();
                // Only attributes that carry markers are listed, so an added link with none of
                // them gets no entry.
                foreach (var attr in addedLink.Attributes.Where(item => item.Markers.Any()))
                {
                    // Add throws if two attributes on one link share a type name.
                    attrsMarkers.Add(attr.AttributeType.Name, attr.Markers.Select(item => item.Type.Name).ToList());
                }
                if (attrsMarkers.Any())
                {
                    result.Add(addedLink, attrsMarkers);
                }
            }
            //Проход по связям первого типа
            foreach (var firstLink in firstLinks)
            {
                var secondLink = secondLinks.FirstOrDefault(
                    link => firstLink.LinkType.Name == link.LinkType.Name && firstLink.ObjectType2.Name == link.ObjectType2.Name);
                if (secondLink != null)
                {
                    var attrsMarkers = new Dictionary<string, List<string>>();
                    // Attributes are matched by type name; those on only one side of the pair are
                    // ignored.
                    foreach (var attr in firstLink.Attributes)
                    {
                        var secondAttr = secondLink.Attributes.GetByName(attr.AttributeType.Name);
                        if (secondAttr != null)
                        {
                            var markersResult = CompareMarkers(attr.Markers, secondAttr.Markers);
                            if (markersResult != null && markersResult.Any())
                            {
                                attrsMarkers.Add(attr.AttributeType.Name, markersResult);
                            }
                        }
                    }
                    if (attrsMarkers.Any())
                    {
                        // This entry is keyed by the first-model link, so a caller looking up
                        // second-model links will not find it under that key.
                        result.Add(firstLink, attrsMarkers);
                    }
                }
            }
            // Null when no link attribute marker changed.
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение вариативных опций атрибутов связей прямого направления
        /// </summary>
        /// <param name="firstLinks">Связи первого типа</param>
        /// <param name="secondLinks">Связи второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static Dictionary<ITechObjectsTypesLink, List<string>> CompareDirectLinksAttributesVariativeOptions(IEnumerable<ITechObjectsTypesLink> firstLinks, IEnumerable<ITechObjectsTypesLink> secondLinks)
        {
            // Added links that have any attributes list all of their attribute names. Matched
            // links list the attributes whose Variant CanChange flag differs, keyed by the
            // first-model link.
            var result = new Dictionary<ITechObjectsTypesLink, List<string>>();
            //Новые связи с атрибутами
            var addedLinks = secondLinks.Where(secondLink => !firstLinks.Any(
                    link => link.LinkType.Name == secondLink.LinkType.Name && link.ObjectType2.Name == secondLink.ObjectType2.Name))
                .Where(item => item.Attributes.Any());
            foreach (var addedLink in addedLinks)
            {
                result.Add(addedLink, addedLink.Attributes.Select(item => item.AttributeType.Name).ToList());
            }
            //Проход по связям первого типа
            foreach (var firstLink in firstLinks)
            {
                var secondLink = secondLinks.FirstOrDefault(
                    link => firstLink.LinkType.Name == link.LinkType.Name && firstLink.ObjectType2.Name == link.ObjectType2.Name);
                if (secondLink != null)
                {
                    var changedAttrs = new List<string>();
                    foreach (var attr in firstLink.Attributes)
                    {
                        var secondAttr = secondLink.Attributes.GetByName(attr.AttributeType.Name);
                        // Attributes missing from the second link are skipped, and only the
                        // CanChange flag is compared.
                        if (secondAttr != null &&
                            attr.VariativeTechnologyOptions.Variant.CanChange != secondAttr.VariativeTechnologyOptions.Variant.CanChange)
                        {
                            changedAttrs.Add(attr.AttributeType.Name);
                        }
                    }
                    if (changedAttrs.Any())
                    {
                        result.Add(firstLink, changedAttrs);
                    }
                }
            }
            // Null when no link attribute option changed.
            return result.Any() ? result : null;
        }
    }
}
