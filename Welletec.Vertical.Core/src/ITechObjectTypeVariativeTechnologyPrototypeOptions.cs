using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления настроек возможностей прототипов для переданного типа объекта.
    /// </summary>
    public interface ITechObjectTypeVariativeTechnologyPrototypeOptions
    {
        /// <summary>
        /// Признак, показывающий, можно ли создавать объекты данного типа в прототипе.
        /// </summary>
        public bool CanCreate { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeVariativeTechnologyPrototypeOptionsDto ToDto();
    }
}
