namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление состояний, доступных для типов объектов.
    /// </summary>
    internal class TechObjectTypeStateEnumeration : TechEnumeration<ITechObjectTypeState>, ITechObjectTypeStateEnumeration
    {
        /// <summary>
        /// Pairs are matched by the ids of the object type and the state type.
        /// </summary>
        public TechObjectTypeStateEnumeration(IEnumerable<ITechObjectTypeState> items) : base(items) { }

        /// <summary>
        /// Возвращает информацию о состоянии по ее идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор информации.</param>
        /// <returns>Информация о состоянии или <see langword="null"/>, если она не была найдена.</returns>
        public ITechObjectTypeState GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Проверяет наличие пары тип объекта — тип состояния в перечислении.
        /// </summary>
        /// <param name="objectTypeId">Идентификатор типа объекта.</param>
        /// <param name="stateTypeId">Идентификатор типа состояния.</param>
        /// <returns><see langword="true"/>, если пара была найдена; иначе — <see langword="false"/>.</returns>
        public bool Contains(int objectTypeId, int stateTypeId) => Find(objectTypeId, stateTypeId).Count > 0;

        /// <summary>
        /// Проверяет наличие пары тип объекта — тип состояния в перечислении.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="stateType">Тип состояния.</param>
        /// <returns><see langword="true"/>, если пара была найдена; иначе — <see langword="false"/>.</returns>
        public bool Contains(ITechObjectType objectType, ITechStateType stateType) => Contains(objectType.Id, stateType.Id);

        /// <summary>
        /// Возвращает перечисление состояний для пары тип объекта — тип состояния.
        /// </summary>
        /// <param name="objectTypeId">Идентификатор типа объекта.</param>
        /// <param name="stateTypeId">Идентификатор типа состояния.</param>
        /// <returns>Перечисление найденных элементов.</returns>
        public ITechObjectTypeStateEnumeration Find(int objectTypeId, int stateTypeId) =>
            new TechObjectTypeStateEnumeration(Items.Where(item => item.ObjectType?.Id == objectTypeId && item.StateType?.Id == stateTypeId));

        /// <summary>
        /// Возвращает перечисление состояний для пары тип объекта — тип состояния.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="stateType">Тип состояния.</param>
        /// <returns>Перечисление найденных элементов.</returns>
        public ITechObjectTypeStateEnumeration Find(ITechObjectType objectType, ITechStateType stateType) => Find(objectType.Id, stateType.Id);
    }
}
