using System.Collections.Generic;

namespace Welletec.Vertical.Web.Administration
{
    /// <summary>
    /// Аккумулятор различий между моделями.
    /// </summary>
    internal class TechModelsDiff
    {
        /// <summary>
        /// Отличия в видах технологических объектов.
        /// </summary>
        internal List<TechObjectTypesDiff> ObjectsTypesDiff { get; set; }

        /// <summary>
        /// Отличия в карточках технологических объектов.
        /// </summary>
        internal List<string> AttributesDiff { get; set; }

        /// <summary>
        /// Отличия в маркерах.
        /// </summary>
        internal List<string> MarkersDiff { get; set; }

        /// <summary>
        /// Отличия в нумераторах.
        /// </summary>
        internal List<string> NumeratorsDiff { get; set; }

        /// <summary>
        /// Отличия в константах.
        /// </summary>
        internal List<string> ConstantsDiff { get; set; }

        /// <summary>
        /// Отличия в функциях моделей.
        /// </summary>
        internal List<string> FunctionsDiff { get; set; }
    }
}
