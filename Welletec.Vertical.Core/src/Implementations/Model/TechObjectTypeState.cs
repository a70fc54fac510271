namespace Welletec.Vertical.Core.Implementations.Model
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет состояние, доступное для объектов типа объекта.
    /// </summary>
    internal class TechObjectTypeState : ITechObjectTypeState
    {
        /// <summary>
        /// Needs model.ObjectsTypes and model.StatesTypes to be filled before this runs; an id with
        /// no match leaves the property null.
        /// </summary>
        public TechObjectTypeState(TechObjectTypeStateDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.ObjectType = model.ObjectsTypes.GetById(data.ObjectTypeId);
            this.StateType = model.StatesTypes.GetById(data.StateTypeId);
            this.Permissions = new TechPermissionsSet(data.Permissions, this);
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Идентификатор.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Тип объекта.
        /// </summary>
        public ITechObjectType ObjectType { get; }

        /// <summary>
        /// Тип состояния.
        /// </summary>
        public ITechStateType StateType { get; }

        /// <summary>
        /// Права доступа к состоянию.
        /// </summary>
        public ITechPermissionsSet Permissions { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectTypeStateDto ToDto() =>
            new TechObjectTypeStateDto
            {
                Id = Id,
                ObjectTypeId = ObjectType.Id,
                StateTypeId = StateType.Id,
                Permissions = Permissions.ToDto()
            };

        #endregion
    }
}
