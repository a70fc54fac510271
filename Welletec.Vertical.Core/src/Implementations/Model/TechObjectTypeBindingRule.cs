namespace Welletec.Vertical.Core.Implementations.Model
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет правило привязки типа объекта.
    /// </summary>
    internal class TechObjectTypeBindingRule : ITechObjectTypeBindingRule
    {
        /// <summary>
        /// The name Сoncept starts with a Cyrillic letter, as in the interface and the data.
        /// </summary>
        public TechObjectTypeBindingRule(TechObjectTypeBindingRuleDto data)
        {
            this.Group = data.Group;
            this.Сoncept = data.Сoncept;
        }

        #region Implementations

        /// <summary>
        /// Группа.
        /// </summary>
        public string Group { get; }

        /// <summary>
        /// Наименование технологии.
        /// </summary>
        public string Сoncept { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectTypeBindingRuleDto ToDto() =>
            new TechObjectTypeBindingRuleDto
            {
                Group = Group,
                Сoncept = Сoncept
            };

        #endregion
    }
}
