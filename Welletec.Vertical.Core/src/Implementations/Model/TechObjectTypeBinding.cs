namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет характеристики привязки типа объекта.
    /// </summary>
    internal class TechObjectTypeBinding : ITechObjectTypeBinding
    {
        /// <summary>
        /// Copies the binding kind and wraps each rule.
        /// </summary>
        public TechObjectTypeBinding(TechObjectTypeBindingDto data, ITechObjectType objectType)
        {
            this.ObjectType = objectType;
            this.Type = data.Type;
            this.AssociationType = data.AssociationType;
            this.Rules = new TechEnumeration<ITechObjectTypeBindingRule>(data.Rules.Select(item => new TechObjectTypeBindingRule(item)));
        }

        #region Implementations

        /// <summary>
        /// Тип объекта, к которому относятся характеристики.
        /// </summary>
        public ITechObjectType ObjectType { get; }

        /// <summary>
        /// Тип привязки.
        /// </summary>
        public TechObjectTypeBindingType Type { get; }

        /// <summary>
        /// Тип ассоциации привязки.
        /// </summary>
        public TechObjectTypeBindingAssociationType AssociationType { get; }

        /// <summary>
        /// Правила присвоения объектам атрибутов.
        /// </summary>
        public ITechEnumeration<ITechObjectTypeBindingRule> Rules { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectTypeBindingDto ToDto() =>
            new TechObjectTypeBindingDto
            {
                Type = Type,
                AssociationType = AssociationType,
                Rules = Rules.Select(item => item.ToDto()).ToList()
            };

        #endregion
    }
}
