namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление типов связей технологической модели.
    /// </summary>
    internal class TechLinkTypeEnumeration : TechEnumeration<ITechLinkType>, ITechLinkTypeEnumeration
    {
        #region Constructors

        /// <summary>
        /// Lookups scan the items in order, and the first match wins.
        /// </summary>
        public TechLinkTypeEnumeration(IEnumerable<ITechLinkType> items) : base(items) { }

        #endregion

        #region Implementations

        /// <summary>
        /// Возвращает тип связи из перечисления по его идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор типа связи.</param>
        /// <returns>Тип связи или <see langword="null"/>, если он не был найден.</returns>
        public ITechLinkType GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает тип связи из перечисления по его внешнему идентификатору.
        /// </summary>
        /// <param name="externalId">Внешний идентификатор типа связи.</param>
        /// <returns>Тип связи или <see langword="null"/>, если он не был найден.</returns>
        public ITechLinkType GetByExternalId(int externalId) => Items.FirstOrDefault(item => item.ExternalId == externalId);

        /// <summary>
        /// Возвращает тип связи из перечисления по его имени.
        /// </summary>
        /// <param name="name">Имя типа связи.</param>
        /// <returns>Тип связи или <see langword="null"/>, если он не был найден.</returns>
        public ITechLinkType GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Проверяет наличие типа связи в перечислении.
        /// </summary>
        /// <param name="name">Имя типа связи.</param>
        /// <returns><see langword="true"/>, если тип связи был найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;

        #endregion
    }
}
