using Welletec.Vertical.Core.DataModels;
using System;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Информация об объекте.
    /// </summary>
    public interface ITechObjectInfo
    {
        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Отображаемое имя объекта.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Имя объекта.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Идентификатор состояния объекта техдокумента.
        /// </summary>
        public int StateId { get; }

        /// <summary>
        /// Идентификатор типа объекта.
        /// </summary>
        public int TypeId { get; }

        /// <summary>
        /// Версия объекта.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// Уровень доступа к объекту.
        /// </summary>
        public TechObjectAccessLevel AccessLevel { get; }

        /// <summary>
        /// Действие, которым объект был создан.
        /// </summary>
        public ITechAction CreationAction { get; }

        /// <summary>
        /// Последнее действия, которым объект был изменен.
        /// </summary>
        public ITechAction ModificationAction { get; }

        /// <summary>
        /// Действие, которым объект был check-out
        /// </summary>
        public ITechAction CheckoutAction { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectInfoDto ToDto();
    }
}
