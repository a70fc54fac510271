namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление типов атрибутов технологической модели.
    /// </summary>
    internal class TechAttributeTypeEnumeration : TechEnumeration<ITechAttributeType>, ITechAttributeTypeEnumeration
    {
        #region Constructors

        /// <summary>
        /// Lookups scan the items in order. When ids, external ids or names repeat, the first match
        /// is returned.
        /// </summary>
        public TechAttributeTypeEnumeration(IEnumerable<ITechAttributeType> items) : base(items) { }

        #endregion

        #region Implementations

        /// <summary>
        /// Возвращает тип атрибута из перечисления по его идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор типа атрибута.</param>
        /// <returns>Тип атрибута или <see langword="null"/>, если он не найден.</returns>
        public ITechAttributeType GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает тип атрибута из перечисления по его внешнему идентификатору.
        /// </summary>
        /// <param name="id">Шифр.</param>
        /// <returns>Тип атрибута или <see langword="null"/>, если он не найден.</returns>
        public ITechAttributeType GetByExternalId(int id) => Items.FirstOrDefault(item => item.ExternalId == id);

        /// <summary>
        /// Возвращает тип атрибута из перечисления по его имени.
        /// </summary>
        /// <param name="name">Имя типа атрибута.</param>
        /// <returns>Тип атрибута или <see langword="null"/>, если он не найден.</returns>
        public ITechAttributeType GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Проверяет наличие типа атрибута в перечислении.
        /// </summary>
        /// <param name="name">Имя типа атрибута.</param>
        /// <returns><see langword="true"/>, если тип атрибута был найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;

        #endregion
    }
}
