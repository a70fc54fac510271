using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления информации о группе атрибутов в документе Vertical.
    /// </summary>
    public interface ITechObjectTypeAttributesGroup
    {
        /// <summary>
        /// Настройки отображения контейнера и его элементов в окне свойств.
        /// Если этот параметр имеет значение <b>Null</b>, то настроек оформления нет.
        /// </summary>
        public ITechObjectTypeDecoration Decoration { get; }

        /// <summary>
        /// Имя контейнера.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Элементы контейнера.
        /// </summary>
        public ITechEnumeration<ITechObjectTypeAttributesGroupItem> Items { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeAttributesGroupDto ToDto();
    }
}
