namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление атрибутов типа объекта.
    /// </summary>
    internal class TechObjectTypeAttributeEnumeration : TechEnumeration<ITechObjectTypeAttribute>, ITechObjectTypeAttributeEnumeration
    {
        /// <summary>
        /// Attributes are found by the name or the id of their attribute type.
        /// </summary>
        public TechObjectTypeAttributeEnumeration(IEnumerable<ITechObjectTypeAttribute> items) : base(items) { }

        /// <summary>
        /// Возвращает атрибут по имени его типа.
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <returns>Атрибут или <see langword="null"/>, если он не был найден.</returns>
        public ITechObjectTypeAttribute GetByName(string name) => Items.FirstOrDefault(item => item.AttributeType?.Name == name);

        /// <summary>
        /// Возвращает атрибут по его типу.
        /// </summary>
        /// <param name="type">Тип атрибута.</param>
        /// <returns>Атрибут или <see langword="null"/>, если он не был найден.</returns>
        public ITechObjectTypeAttribute GetByType(ITechAttributeType type) => Items.FirstOrDefault(item => item.AttributeType?.Id == type.Id);

        /// <summary>
        /// Проверяет наличие атрибута с заданным именем.
        /// </summary>
        public bool Contains(string name) => GetByName(name) != null;

        /// <summary>
        /// Проверяет наличие атрибута с заданным типом.
        /// </summary>
        public bool Contains(ITechAttributeType type) => GetByType(type) != null;
    }
}
