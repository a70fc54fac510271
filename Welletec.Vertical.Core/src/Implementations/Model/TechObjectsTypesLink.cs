namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет связь между типами объектов в технологической модели.
    /// </summary>
    internal class TechObjectsTypesLink : ITechObjectsTypesLink
    {
        /// <summary>
        /// Needs model.ObjectsTypes, LinksTypes, AttributesTypes and MarkersTypes to be filled
        /// before this runs. A link without decoration data has no decoration.
        /// </summary>
        public TechObjectsTypesLink(TechObjectsTypesLinkDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.ObjectType1 = model.ObjectsTypes.GetById(data.ObjectTypeId1);
            this.ObjectType2 = model.ObjectsTypes.GetById(data.ObjectTypeId2);
            this.LinkType = model.LinksTypes.GetById(data.LinkTypeId);
            this.Direction = data.Direction;
            this.IsQuantity = data.IsQuantity;
            this.IsStructural = data.IsStructural;
            this.IsOrdered = data.IsOrdered;
            this.Attributes = new TechObjectsTypesLinkAttributeEnumeration(data.Attributes.Select(item => new TechObjectsTypesLinkAttribute(item, this, model)));
            this.Decoration = data.Decoration == null ? null : new TechModelElementDecoration(data.Decoration, this);
            this.Markers = new TechMarkerEnumeration(data.Markers.Select(item => new TechMarker(item, this, model.MarkersTypes.GetById(item.MarkerTypeId))));
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Идентификатор связи.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Первая сторона связи.
        /// </summary>
        public ITechObjectType ObjectType1 { get; }

        /// <summary>
        /// Вторая сторона связи.
        /// </summary>
        public ITechObjectType ObjectType2 { get; }

        /// <summary>
        /// Тип связи.
        /// </summary>
        public ITechLinkType LinkType { get; }

        /// <summary>
        /// Направление связи.
        /// </summary>
        public TechObjectsTypesLinkDirection Direction { get; }

        /// <summary>
        /// Признак количественной связи.
        /// </summary>
        public bool IsQuantity { get; }

        /// <summary>
        /// Признак связи состава.
        /// </summary>
        public bool IsStructural { get; }

        /// <summary>
        /// Признак упорядоченной связи.
        /// </summary>
        public bool IsOrdered { get; }

        /// <summary>
        /// Атрибуты связи.
        /// </summary>
        public ITechObjectsTypesLinkAttributeEnumeration Attributes { get; }

        /// <summary>
        /// Оформление связи или <see langword="null"/>.
        /// </summary>
        public ITechModelElementDecoration Decoration { get; }

        /// <summary>
        /// Маркеры связи.
        /// </summary>
        public ITechMarkerEnumeration Markers { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectsTypesLinkDto ToDto() =>
            new TechObjectsTypesLinkDto
            {
                Id = Id,
                ObjectTypeId1 = ObjectType1.Id,
                ObjectTypeId2 = ObjectType2.Id,
                LinkTypeId = LinkType.Id,
                Direction = Direction,
                IsQuantity = IsQuantity,
                IsStructural = IsStructural,
                IsOrdered = IsOrdered,
                Decoration = Decoration?.ToDto(),
                Attributes = Attributes.Select(item => item.ToDto()).ToList(),
                Markers = Markers.Select(item => item.ToDto()).ToList()
            };

        #endregion
    }
}
