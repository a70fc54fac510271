namespace Welletec.Vertical.Core.Implementations
{
    using Welletec.ComplexValues;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет тип атрибута в технологической модели.
    /// </summary>
    internal class TechAttributeType : ITechAttributeType, ITechModelElement
    {
        /// <summary>
        /// The restrictions are wrapped from the nested data. Null restrictions in the data make
        /// this constructor throw, because the wrapper reads their fields.
        /// </summary>
        public TechAttributeType(TechAttributeTypeDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.ExternalId = data.ExternalId;
            this.Name = data.Name;
            this.DisplayName = data.DisplayName;
            this.Description = data.Description;
            this.Alias = data.Alias;
            this.ValueType = data.ValueType;
            this.IsSystem = data.IsSystem;
            // Restrictions are built here because the interface exposes them as a model object
            // rather than as data.
            this.Restrictions = new TechAttributeRestrictions(data.Restrictions);
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Уникальный идентификатор элемента.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Внешний уникальный идентификатор.
        /// </summary>
        public int ExternalId { get; }

        /// <summary>
        /// Наименование.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отображаемое имя.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Описание.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Псевдоним.
        /// </summary>
        public string Alias { get; }

        /// <summary>
        /// Тип значений атрибуте.
        /// </summary>
        public ComplexValueType ValueType { get; }

        /// <summary>
        /// Признак системного типа атрибута.
        /// </summary>
        public bool IsSystem { get; }

        /// <summary>
        /// Ограничения для атрибута.
        /// </summary>
        public ITechAttributeRestrictions Restrictions { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechAttributeTypeDto ToDto()
        {
            // Restrictions are converted back through their own ToDto, so the nested data is
            // rebuilt on each call.
            return new TechAttributeTypeDto
            {
                Id = Id,
                ExternalId = ExternalId,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Alias = Alias,
                ValueType = ValueType,
                IsSystem = IsSystem,
                Restrictions = Restrictions.ToDto()
            };
        }

        #endregion
    }
}
