using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления настроек возможностей вариативных технологий для переданного типа объекта.
    /// </summary>
    public interface ITechObjectTypeVariativeTechnologyOptions
    {
        /// <summary>
        /// Настройки прототипа объекта.
        /// </summary>
        public ITechObjectTypeVariativeTechnologyPrototypeOptions Prototype { get; }

        /// <summary>
        /// Настройки варианта объекта.
        /// </summary>
        public ITechObjectTypeVariativeTechnologyVariantOptions Variant { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeVariativeTechnologyOptionsDto ToDto();
    }
}
