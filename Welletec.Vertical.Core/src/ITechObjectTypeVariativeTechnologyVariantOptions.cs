using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления настроек возможностей вариантов  для переданного типа объекта.
    /// </summary>
    public interface ITechObjectTypeVariativeTechnologyVariantOptions
    {
        /// <summary>
        /// Признак, показывающий, можно ли создавать объекты данного типа в варианте.
        /// </summary>
        public bool CanCreate { get; }

        /// <summary>
        /// Признак, показывающий, можно ли удалять и изменять объекты данного типа в варианте,
        /// созданные в прототипе.
        /// </summary>
        public bool CanChange { get; }

        /// <summary>
        /// Признак, показывающий, можно ли изменять или заменять объект варианта, являющийся
        /// источником данных, в случае с составными объектами источникоми данных могут являться и
        /// объекты, вложенные в него.
        /// </summary>
        public bool CanChangeSource { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeVariativeTechnologyVariantOptionsDto ToDto();
    }
}
