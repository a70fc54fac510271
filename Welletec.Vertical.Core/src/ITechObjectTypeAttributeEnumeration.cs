namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Attributes declared on an object type. GetByName and GetByType return null when no attribute
    /// matches, so callers must check the result. The Contains overloads answer the same lookups as
    /// a boolean, by attribute name or by attribute type.
    /// </summary>
    public interface ITechObjectTypeAttributeEnumeration : ITechEnumeration<ITechObjectTypeAttribute>
    {
        /// <summary>
        /// Получить атрибут по имени.
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <returns>Тип атрибута объекта или <see langword="null"/>, если соответствующего атрибута не найдено.</returns>
        public ITechObjectTypeAttribute GetByName(string name);

        /// <summary>
        /// Получить атрибут по типу.
        /// </summary>
        /// <param name="type">Тип атрибута техдокументов.</param>
        /// <returns>Тип атрибута объекта или <see langword="null"/>, если соответствующего атрибута не найдено.</returns>
        public ITechObjectTypeAttribute GetByType(ITechAttributeType type);

        /// <summary>
        /// Содержит ли перечисление атрибут с заданным именем.
        /// </summary>
        /// <param name="name">Имя атрибута объекта.</param>
        /// <returns>Значение проверки.</returns>
        public bool Contains(string name);

        /// <summary>
        /// Содержит ли перечисление атрибут с переданным типом.
        /// </summary>
        /// <param name="type">Тип атрибута объекта.</param>
        /// <returns>Значение проверки.</returns>
        public bool Contains(ITechAttributeType type);
    }
}
