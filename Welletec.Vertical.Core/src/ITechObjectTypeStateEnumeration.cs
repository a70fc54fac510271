namespace Welletec.Vertical.Core
{
    /// <summary>
    /// States allowed for object types, each pairing an object type with a state type. GetById
    /// looks an entry up by the id of the entry itself, not by the id of the state type. Contains
    /// answers yes or no for a given pair. Find returns an enumeration for the pair rather than a
    /// single entry, so the caller has to take the element from it. Both Contains and Find can be
    /// called with ids or with type objects.
    /// </summary>
    public interface ITechObjectTypeStateEnumeration : ITechEnumeration<ITechObjectTypeState>
    {
        /// <summary>
        /// Ищет информацию о состоянии, доступном для объектов данного типа объекта.
        /// </summary>
        /// <param name="id">Идентификатор информации.</param>
        /// <returns>
        /// Информация о состоянии, доступном для объектов данного типа объекта.
        /// </returns>
        public ITechObjectTypeState GetById(int id);

        /// <summary>
        /// Содержит ли перечисление элемент.
        /// </summary>
        /// <param name="objectTypeId">Идентификатор типа объекта.</param>
        /// <param name="stateTypeId">Идентификатор типа состояния.</param>
        /// <returns>Значение проверки.</returns>
        public bool Contains(int objectTypeId, int stateTypeId);

        /// <summary>
        /// Содержит ли перечисление элемент.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="stateType">Тип состояния.</param>
        /// <returns>Значение проверки.</returns>
        public bool Contains(ITechObjectType objectType, ITechStateType stateType);

        /// <summary>
        /// Ищет информацию о состоянии, доступном для объектов данного типа объекта.
        /// </summary>
        /// <param name="objectTypeId">Идентификатор типа объекта.</param>
        /// <param name="stateTypeId">Идентификатор типа состояния.</param>
        /// <returns>Информация о состоянии, доступном для объектов данного типа объекта.</returns>
        public ITechObjectTypeStateEnumeration Find(int objectTypeId, int stateTypeId);

        /// <summary>
        /// Ищет информацию о состоянии, доступном для объектов данного типа объекта.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="stateType">Тип состояния.</param>
        /// <returns>Информация о состоянии, доступном для объектов данного типа объекта.</returns>
        public ITechObjectTypeStateEnumeration Find(ITechObjectType objectType, ITechStateType stateType);
    }
}
