using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления настроек возможностей вариативных технологий для переданного типа атрибута объекта.
    /// </summary>
    public interface ITechObjectTypeAttributeVariativeTechnologyOptions
    {
        /// <summary>
        /// Настройки прототипа атрибута.
        /// </summary>
        public ITechObjectTypeAttributeVariativeTechnologyPrototypeOptions Prototype { get; }

        /// <summary>
        /// Настройки варианта атрибута.
        /// </summary>
        public ITechObjectTypeAttributeVariativeTechnologyVariantOptions Variant { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeAttributeVariativeTechnologyOptionsDto ToDto();
    }
}
