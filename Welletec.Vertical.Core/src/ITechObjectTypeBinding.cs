using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Представляет характеристики отображения технологий и конфигураций в сборке вариантов для типа объекта.
    /// </summary>
    public interface ITechObjectTypeBinding
    {
        /// <summary>
        /// Тип объекта, к которому относятся эти характеристики.
        /// </summary>
        public ITechObjectType ObjectType { get; }

        /// <summary>
        /// Тип привязки.
        /// </summary>
        public TechObjectTypeBindingType Type { get; }

        /// <summary>
        /// Тип ассоциации привязки.
        /// </summary>
        public TechObjectTypeBindingAssociationType AssociationType { get; }

        /// <summary>
        /// Правила присвоения объектам атрибутов D-factory.
        /// </summary>
        public ITechEnumeration<ITechObjectTypeBindingRule> Rules { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeBindingDto ToDto();
    }
}
