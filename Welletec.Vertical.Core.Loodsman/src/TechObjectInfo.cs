namespace Welletec.Vertical.Core.Loodsman
{

    /// <summary>
    /// Информация о технологическом объекте.
    /// </summary>
    internal class TechObjectInfo : ITechObjectInfo
    {
        public TechObjectInfo(TechObjectInfoDto data)
        {
            Id = data.Id;
            DisplayName = data.DisplayName;
            Name = data.Name;
            StateId = data.StateId;
            TypeId = data.TypeId;
            Version = data.Version;
            // The integer is cast to the enum without a range check, so values outside the enum
            // come through as they are; ToDto casts them back the same way.
            AccessLevel = (TechObjectAccessLevel)data.AccessLevel;
            CreationAction = new TechAction(data.CreationAction);
            ModificationAction = new TechAction(data.ModificationAction);
            CheckoutAction = new TechAction(data.CheckoutAction);
        }

        /// <summary>
        /// Идентификатор тех. объекта.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Отображаемое имя.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Имя тех. объекта.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Идентификатор состояния тех. объекта.
        /// </summary>
        public int StateId { get; }

        /// <summary>
        /// Идентификатор типа тех. объекта.
        /// </summary>
        public int TypeId { get; }

        /// <summary>
        /// Версия.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// Уровень доступа к тех. объекту.
        /// </summary>
        public TechObjectAccessLevel AccessLevel { get; }

        /// <summary>
        /// Действие на создания тех. объекта.
        /// </summary>
        public ITechAction CreationAction { get; }

        /// <summary>
        /// Действие на сохранение тех. объекта.
        /// </summary>
        public ITechAction ModificationAction { get; }

        /// <summary>
        /// Действие на изъятие тех. объекта.
        /// </summary>
        public ITechAction CheckoutAction { get; }

        /// <summary>
        /// Получает объект DTO, сооженный с текущим.
        /// </summary>
        /// <returns>Объект DTO.</returns>
        public TechObjectInfoDto ToDto()
        {
            return new TechObjectInfoDto
            {
                Id = Id,
                DisplayName = DisplayName,
                Name = Name,
                StateId = StateId,
                TypeId = TypeId,
                Version = Version,
                AccessLevel = (int)AccessLevel,
                CreationAction = CreationAction.ToDto(),
                ModificationAction = ModificationAction.ToDto(),
                CheckoutAction = CheckoutAction.ToDto()
            };
        }

        #region ITechObjectInfo

        int ITechObjectInfo.Id => Id;

        string ITechObjectInfo.DisplayName => DisplayName;

        string ITechObjectInfo.Name => Name;

        int ITechObjectInfo.StateId => StateId;

        int ITechObjectInfo.TypeId => TypeId;

        string ITechObjectInfo.Version => Version;

        TechObjectAccessLevel ITechObjectInfo.AccessLevel => AccessLevel;

        ITechAction ITechObjectInfo.CreationAction => CreationAction;

        ITechAction ITechObjectInfo.ModificationAction => ModificationAction;

        ITechAction ITechObjectInfo.CheckoutAction => CheckoutAction;

        TechObjectInfoDto ITechObjectInfo.ToDto() => ToDto();

        #endregion
    }
}
