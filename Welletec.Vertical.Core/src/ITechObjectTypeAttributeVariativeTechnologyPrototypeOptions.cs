using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления настроек возможностей прототипов для переданного типа атрибута объекта.
    /// </summary>
    public interface ITechObjectTypeAttributeVariativeTechnologyPrototypeOptions
    {
        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeAttributeVariativeTechnologyPrototypeOptionsDto ToDto();
    }
}
