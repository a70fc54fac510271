using System.Collections.Generic;

namespace Welletec.Vertical.Web.Administration
{
    /// <summary>
    /// Аккумулятор отличий между видами технологических объектов.
    /// </summary>
    internal class TechObjectTypesDiff
    {
        /// <summary>
        /// Empty until the comparison fills it in with the name of the compared object type.
        /// </summary>
        internal string ObjectTypeName { get; set; } = String.Empty;

        /// <summary>
        /// The similarity flags start as true, so a flag only turns false once the comparison finds
        /// a difference.
        /// </summary>
        internal bool IsToStringFuncSimilar { get; set; } = true;

        internal bool IsVerifyFuncSimilar { get; set; } = true;

        internal bool IsVariativeOptionsSimilar { get; set; } = true;

        /// <summary>
        /// Отличия в маркерах вида технологического объекта.
        /// </summary>
        internal List<string> MarkersDiff { get; set; }

        /// <summary>
        /// Отличия в группах атрибутов вида технологического объекта.
        /// </summary>
        internal List<string> AttributesGroupsDiff { get; set; }

        /// <summary>
        /// Отличия в маркерах атрибутов вида технологического объекта.
        /// </summary>
        internal Dictionary<string, List<string>> AttributesMarkersDiff { get; set; }

        /// <summary>
        /// Отличия в вариативных атрибутах вида технологического объекта.
        /// </summary>
        internal List<string> AttributesVariativeOptionsDiff { get; set; }

        /// <summary>
        /// Отличия в функциях вида технологического объекта.
        /// </summary>
        internal List<string> FunctionsDiff { get; set; }

        /// <summary>
        /// Отличия в прямых связях вида технологического объекта. 
        /// </summary>
        internal Dictionary<Core.ITechObjectsTypesLink, List<string>> DirectLinksMarkersDiff { get; set; }

        /// <summary>
        /// Отличия в подцепленных атрибутах прямых связей вида технологического объекта. 
        /// </summary>
        internal Dictionary<Core.ITechObjectsTypesLink, Dictionary<string, List<string>>> DirectLinksAttributesMarkersDiff { get; set; }

        /// <summary>
        /// Отличия в подцепленных вариативных атрибутах прямых связей вида технологического объекта. 
        /// </summary>
        internal Dictionary<Core.ITechObjectsTypesLink, List<string>> DirectLinksAttributesVariativeOptionsDiff { get; set; }

        /// <summary>
        /// Отличия в оформлении обратных связей вида технологического объекта. 
        /// </summary>
        internal List<Core.ITechObjectsTypesLink> ReverseLinksDecorationsDiff { get; set; }
    }
}
