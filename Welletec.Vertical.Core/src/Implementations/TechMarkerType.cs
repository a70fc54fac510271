namespace Welletec.Vertical.Core.Implementations
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет тип маркеров в технологической модели.
    /// </summary>
    internal class TechMarkerType : ITechMarkerType, ITechModelElement
    {
        /// <summary>
        /// Copies the stored fields as they are. ValueType sets what kind of value markers of this
        /// type carry.
        /// </summary>
        public TechMarkerType(TechMarkerTypeDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.Name = data.Name;
            this.DisplayName = data.DisplayName;
            this.Description = data.Description;
            this.IsSystem = data.IsSystem;
            this.ValueType = data.ValueType;
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Уникальный идентификатор типа маркера.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Наименование типа маркера.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отображаемое имя типа маркера.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Описание типа маркера.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Признак системного типа маркера.
        /// </summary>
        public bool IsSystem { get; }

        /// <summary>
        /// Тип значения маркера.
        /// </summary>
        public TechMarkerValueType ValueType { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechMarkerTypeDto ToDto()
        {
            // Builds a new data object from the current values, with the same fields as the
            // constructor reads.
            return new TechMarkerTypeDto
            {
                Id = Id,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                IsSystem = IsSystem,
                ValueType = ValueType
            };
        }

        #endregion
    }
}
