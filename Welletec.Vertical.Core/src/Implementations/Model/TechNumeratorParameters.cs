namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет набор параметров нумератора.
    /// </summary>
    internal class TechNumeratorParameters : ITechNumeratorParameters
    {
        /// <summary>
        /// Resolves the stored ids against the model; ids with no match are dropped, and the model's
        /// order is kept.
        /// </summary>
        public TechNumeratorParameters(TechNumeratorParametersDto data, ITechModel model)
        {
            this.LinkTypes = new TechLinkTypeEnumeration(model.LinksTypes.Where(item => data.LinkTypesIds.Contains(item.Id)));
            this.Children = new TechObjectTypeEnumeration(model.ObjectsTypes.Where(item => data.ChildrenIds.Contains(item.Id)));
            this.Attribute = model.AttributesTypes.GetById(data.AttributeId);
        }

        #region Implementations

        /// <summary>
        /// Типы связей.
        /// </summary>
        public ITechLinkTypeEnumeration LinkTypes { get; }

        /// <summary>
        /// Типы дочерних объектов.
        /// </summary>
        public ITechObjectTypeEnumeration Children { get; }

        /// <summary>
        /// Атрибут для поиска значений.
        /// </summary>
        public ITechAttributeType Attribute { get; }

        /// <summary>
        /// An unresolved attribute is written back as id 0.
        /// </summary>
        public TechNumeratorParametersDto ToDto() =>
            new TechNumeratorParametersDto
            {
                AttributeId = Attribute?.Id ?? 0,
                LinkTypesIds = LinkTypes.Select(item => item.Id).ToList(),
                ChildrenIds = Children.Select(item => item.Id).ToList()
            };

        #endregion
    }
}
