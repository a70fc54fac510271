using Welletec.Vertical.Core;
using System.Collections.Generic;
using System.Linq;

namespace Welletec.Vertical.Web.Administration
{
    /// <summary>
    /// Сравнение элементов типов объектов: группы атрибутов и функции
    /// </summary>
    internal static partial class TechModelsComparer
    {
        /// <summary>
        /// Сравнение групп атрибутов
        /// </summary>
        /// <param name="firstGroups">Группы атрибутов первого типа</param>
        /// <param name="secondGroups">Группы атрибутов второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareAttributesGroups(ITechEnumeration<ITechObjectTypeAttributesGroup> firstGroups, ITechEnumeration<ITechObjectTypeAttributesGroup> secondGroups)
        {
            // Groups are matched by name. Added names come first, then the names of groups whose
            // items changed. Removed groups are not reported.
            var result = new List<string>();
            var addedGroups = secondGroups.Where(secondGroup => !firstGroups.Select(group => group.Name).Contains(secondGroup.Name));
            if (addedGroups.Any())
            {
                result.AddRange(addedGroups.Select(group => group.Name));
            }
            foreach (var firstGroup in firstGroups)
            {
                var secondGroup = secondGroups.FirstOrDefault(group => group.Name == firstGroup.Name);
                // Items are compared in order by the names of their attribute types, since the ids
                // of the two models need not match.
                if (secondGroup != null && !GetGroupItemsNames(firstGroup).SequenceEqual(GetGroupItemsNames(secondGroup)))
                {
                    result.Add(firstGroup.Name);
                }
            }
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Сравнение функций типов объектов
        /// </summary>
        /// <param name="firstFunctions">Функции первого типа</param>
        /// <param name="secondFunctions">Функции второго типа</param>
        /// <returns>Результат сравнения</returns>
        private static List<string> CompareFunctions(ITechScriptFunctionEnumeration firstFunctions, ITechScriptFunctionEnumeration secondFunctions)
        {
            // Functions are matched by name, as the global functions are. Added names come first.
            var result = new List<string>();
            var addedFunctions = secondFunctions.Where(secondFunction => !firstFunctions.Contains(secondFunction.Name));
            if (addedFunctions.Any())
            {
                result.AddRange(addedFunctions.Select(function => function.Name));
            }
            foreach (var firstFunction in firstFunctions)
            {
                var secondFunction = secondFunctions.GetByName(firstFunction.Name);
                if (secondFunction != null)
                {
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
            return result.Any() ? result : null;
        }

        /// <summary>
        /// Names of the attribute types of the group's items; an item whose type is not in the model
        /// gives its stored "source:type" text.
        /// </summary>
        private static IEnumerable<string> GetGroupItemsNames(ITechObjectTypeAttributesGroup group) =>
            group.Items.Select(item => group.Decoration.Owner.Model.AttributesTypes.GetById(item.AttributeTypeId)?.Name ?? item.ToDto());
    }
}
