using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления типа атрибута объекта.
    /// </summary>
    public interface ITechObjectTypeAttribute : ITechMarkerOwner
    {
        /// <summary>
        /// Тип объекта, в котором определен данный атрибут.
        /// </summary>
        public ITechObjectType ObjectType { get; }

        /// <summary>
        /// Тип атрибута.
        /// </summary>
        public ITechAttributeType AttributeType { get; }

        /// <summary>
        /// Обязательно ли указывать значение.
        /// </summary>
        public bool IsValueRequired { get; }

        /// <summary>
        /// Указывает, что значение атрибута предназначено для использования только в системе.
        /// </summary>
        public bool IsSystem { get; }

        /// <summary>
        /// Характеристика привязки к элементам схемы или описания геометрии.
        /// </summary>
        public ITechObjectTypeAttributeBinding Binding { get; }

        /// <summary>
        /// Ограничения значения атрибута.
        /// </summary>
        public ITechAttributeRestrictions Restrictions { get; }

        /// <summary>
        /// Маркеры типа объекта.
        /// </summary>
        public ITechMarkerEnumeration Markers { get; }

        /// <summary>
        /// Настройки возможностей вариативных технологий для типа атрибута объекта.
        /// </summary>
        public ITechObjectTypeAttributeVariativeTechnologyOptions VariativeTechnologyOptions { get; }

        /// <summary>
        /// Права доступа к атрибуту.
        /// </summary>
        public ITechPermissionsSet Permissions { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeAttributeDto ToDto();
    }
}
