namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;
    using Welletec.Vertical.Core.Model;

    /// <summary>
    /// Представляет группу атрибутов в оформлении типа объекта.
    /// </summary>
    internal class TechObjectTypeAttributesGroup : ITechObjectTypeAttributesGroup
    {
        /// <summary>
        /// Each item is parsed from its "source:type" string; a malformed item throws
        /// IntegrityCorruptedException.
        /// </summary>
        public TechObjectTypeAttributesGroup(TechObjectTypeAttributesGroupDto data, ITechObjectTypeDecoration decoration)
        {
            this.Decoration = decoration;
            this.Name = data.Name;
            this.Items = new TechEnumeration<ITechObjectTypeAttributesGroupItem>(data.Items.Select(item => new TechObjectTypeAttributesGroupItem(item)));
        }

        #region Implementations

        /// <summary>
        /// Оформление типа объекта, в котором определена группа.
        /// </summary>
        public ITechObjectTypeDecoration Decoration { get; }

        /// <summary>
        /// Имя группы.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Элементы группы.
        /// </summary>
        public ITechEnumeration<ITechObjectTypeAttributesGroupItem> Items { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectTypeAttributesGroupDto ToDto() =>
            new TechObjectTypeAttributesGroupDto
            {
                Name = Name,
                Items = Items.Select(item => item.ToDto()).ToList()
            };

        #endregion
    }
}
