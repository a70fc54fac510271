namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет ограничения атрибута технологической модели.
    /// </summary>
    internal class TechAttributeRestrictions : ITechAttributeRestrictions
    {
        #region Constructors

        /// <summary>
        /// Takes the same list instance for MeasurementUnits. The restrictions and the data object
        /// both refer to it, so a change through either one shows in the other.
        /// </summary>
        public TechAttributeRestrictions(TechAttributeRestrictionsDto data)
        {
            this.DefaultValue = data.DefaultValue;
            this.AllowableValues = data.AllowableValues;
            this.IsStrong = data.IsStrong;
            this.MeasurementUnits = data.MeasurementUnits;
        }

        #endregion

        #region Implementations

        /// <summary>
        /// Значение по умолчанию.
        /// </summary>
        public string DefaultValue { get; }

        /// <summary>
        /// Возможные значения.
        /// </summary>
        public string AllowableValues { get; }

        /// <summary>
        /// Признак строго задания возможных значений.
        /// </summary>
        public bool IsStrong { get; }

        /// <summary>
        /// Единицы измерения (мм, мм2, кг, ...).
        /// </summary>
        public List<string> MeasurementUnits { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechAttributeRestrictionsDto ToDto() =>
            new TechAttributeRestrictionsDto
            {
                DefaultValue = DefaultValue,
                AllowableValues = AllowableValues,
                IsStrong = IsStrong,
                MeasurementUnits = MeasurementUnits
            };

        #endregion
    }
}
