using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления информации о правиле деривации объекта переданного типа.
    /// </summary>
    public interface ITechObjectTypeBindingRule
    {
        /// <summary>
        /// Группа.
        /// </summary>
        public string Group { get; }

        /// <summary>
        /// Наименование технологии.
        /// </summary>
        public string Сoncept { get; }
        
        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeBindingRuleDto ToDto();
    }
}
