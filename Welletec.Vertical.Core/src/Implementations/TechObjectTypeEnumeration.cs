namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление типов объектов технологической модели.
    /// </summary>
    internal class TechObjectTypeEnumeration : TechEnumeration<ITechObjectType>, ITechObjectTypeEnumeration
    {
        /// <summary>
        /// Lookups scan the items in order, and the first match wins.
        /// </summary>
        public TechObjectTypeEnumeration(IEnumerable<ITechObjectType> items) : base(items) { }

        /// <summary>
        /// Возвращает тип объекта из перечисления по его идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор типа объекта.</param>
        /// <returns>Тип объекта или <see langword="null"/>, если он не был найден.</returns>
        public ITechObjectType GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Возвращает тип объекта из перечисления по его внешнему идентификатору.
        /// </summary>
        /// <param name="externalId">Внешний идентификатор типа объекта.</param>
        /// <returns>Тип объекта или <see langword="null"/>, если он не был найден.</returns>
        public ITechObjectType GetByExternalId(int externalId) => Items.FirstOrDefault(item => item.ExternalId == externalId);

        /// <summary>
        /// Возвращает тип объекта из перечисления по его имени.
        /// </summary>
        /// <param name="name">Имя типа объекта.</param>
        /// <returns>Тип объекта или <see langword="null"/>, если он не был найден.</returns>
        public ITechObjectType GetByName(string name) => Items.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Проверяет наличие типа объекта в перечислении.
        /// </summary>
        /// <param name="name">Имя типа объекта.</param>
        /// <returns><see langword="true"/>, если тип объекта был найден; иначе — <see langword="false"/>.</returns>
        public bool Contains(string name) => GetByName(name) != null;
    }
}
