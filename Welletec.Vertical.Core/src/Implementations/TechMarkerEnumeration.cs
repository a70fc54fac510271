namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление маркеров.
    /// </summary>
    internal class TechMarkerEnumeration : TechEnumeration<ITechMarker>, ITechMarkerEnumeration
    {
        #region Constructors

        /// <summary>
        /// Lookups scan the markers in order.
        /// </summary>
        public TechMarkerEnumeration(IEnumerable<ITechMarker> items) : base(items) { }

        #endregion

        #region Implementations

        /// <summary>
        /// Возвращает маркер из перечисления по его имени типа маркера.
        /// </summary>
        /// <param name="name">Имя типа маркера.</param>
        /// <returns>Маркер или <see langword="null"/>, если он не был найден.</returns>
        public ITechMarker GetByName(string name) => Items.FirstOrDefault(item => item.Type.Name == name);

        /// <summary>
        /// Проверяет наличие маркера в перечислении.
        /// </summary>
        /// <param name="name">Имя типа маркера.</param>
        /// <returns><see langword="true"/>, если маркер найден; иначе —. <see langword="false"/></returns>
        public bool Contains(string name) => GetByName(name) != null;

        #endregion
    }
}
