namespace Welletec.Vertical.Core.Implementations
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет фильтр объектов в технологической модели.
    /// </summary>
    internal class TechFilter : ITechFilter, ITechModelElement
    {
        /// <summary>
        /// Needs model.ObjectsTypes to be filled before this runs. Ids with no matching type are
        /// dropped without notice.
        /// </summary>
        public TechFilter(TechFilterDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.Name = data.Name;
            this.DisplayName = data.DisplayName;
            this.Description = data.Description;
            this.IsSystem = data.IsSystem;
            // Keeps the model's order of types, not the order of TypesIds. Duplicate ids collapse
            // to one entry.
            this.ObjectsTypes = new TechObjectTypeEnumeration(model.ObjectsTypes.Where(item => data.TypesIds.Contains(item.Id)));
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Уникальный идентификатор фильтра.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Наименование фильтра.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отображаемое имя фильтра.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Описание фильтра.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Признак системного фильтра.
        /// </summary>
        public bool IsSystem { get; }

        /// <summary>
        /// Типы объектов, попадающих под действие фильтра.
        /// </summary>
        public ITechObjectTypeEnumeration ObjectsTypes { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechFilterDto ToDto()
        {
            // TypesIds is rebuilt from the resolved types, so ids that could not be resolved on
            // load are lost when the filter is saved.
            return new TechFilterDto
            {
                Id = Id,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                IsSystem = IsSystem,
                TypesIds = ObjectsTypes.Select(item => item.Id).ToList()
            };
        }

        #endregion
    }
}
