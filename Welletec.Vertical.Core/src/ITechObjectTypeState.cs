using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Информация о состояниях, доступных для объектов данного типа объекта.
    /// </summary>
    public interface ITechObjectTypeState : ITechModelElement
    {
        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Тип объекта техдокумента.
        /// </summary>
        public ITechObjectType ObjectType { get; }

        /// <summary>
        /// Тип состояния объекта техдокумента.
        /// </summary>
        public ITechStateType StateType { get; }

        /// <summary>
        /// Права доступа к состоянию.
        /// </summary>
        public ITechPermissionsSet Permissions { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectTypeStateDto ToDto();
    }
}
