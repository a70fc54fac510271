namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет оформление типа объекта вместе с группами его атрибутов.
    /// </summary>
    internal class TechObjectTypeDecoration : TechModelElementDecoration, ITechObjectTypeDecoration
    {
        /// <summary>
        /// Each attributes group is bound to this decoration.
        /// </summary>
        public TechObjectTypeDecoration(TechObjectTypeDecorationDto data, ITechObjectType owner) : base(data, owner)
        {
            this.Owner = owner;
            this.AttributesGroups = new TechEnumeration<ITechObjectTypeAttributesGroup>(data.AttributesGroups.Select(item => new TechObjectTypeAttributesGroup(item, this)));
        }

        #region Implementations

        /// <summary>
        /// Тип объекта, содержащий группы атрибутов.
        /// </summary>
        public new ITechObjectType Owner { get; }

        /// <summary>
        /// Группы атрибутов типа объекта.
        /// </summary>
        public ITechEnumeration<ITechObjectTypeAttributesGroup> AttributesGroups { get; }

        /// <summary>
        /// Also used through the base interface, so saving a type decoration keeps its groups.
        /// </summary>
        public override TechObjectTypeDecorationDto ToDto() =>
            new TechObjectTypeDecorationDto
            {
                Icon = Icon,
                Foreground = Foreground,
                IsBold = IsBold,
                IsItalic = IsItalic,
                AttributesGroups = AttributesGroups.Select(item => item.ToDto()).ToList()
            };

        #endregion
    }
}
