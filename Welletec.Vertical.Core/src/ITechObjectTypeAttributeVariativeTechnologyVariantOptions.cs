using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления настроек возможностей вариантов для переданного типа атрибута объекта.
    /// </summary>
    public interface ITechObjectTypeAttributeVariativeTechnologyVariantOptions
    {
        /// <summary>
        /// Признак, показывающий, можно ли изменять значение атрибута в варианте.
        /// </summary>
        public bool CanChange { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeAttributeVariativeTechnologyVariantOptionsDto ToDto();
    }
}
