using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Представляет информацию об элементе модели, описывающей настройки отображения элементов модели типа объекта.
    /// </summary>
    public interface ITechObjectTypeDecoration : ITechModelElementDecoration
    {
        /// <summary>
        /// Тип объекта, содержащий группы атрибутов.
        /// </summary>
        public ITechObjectType Owner { get; }

        /// <summary>
        /// Инорфмация о группе атрибутов типа объекта.
        /// </summary>
        public ITechEnumeration<ITechObjectTypeAttributesGroup> AttributesGroups { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeDecorationDto ToDto();
    }
}
