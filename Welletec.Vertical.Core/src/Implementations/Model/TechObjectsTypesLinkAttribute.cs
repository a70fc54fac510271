namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет атрибут связи типов объектов.
    /// </summary>
    internal class TechObjectsTypesLinkAttribute : ITechObjectsTypesLinkAttribute, ITechModelElement
    {
        /// <summary>
        /// Needs model.AttributesTypes and model.MarkersTypes to be filled before this runs. The
        /// attribute owns its markers and its permissions set.
        /// </summary>
        public TechObjectsTypesLinkAttribute(TechObjectsTypesLinkAttributeDto data, ITechObjectsTypesLink objectsTypesLink, ITechModel model)
        {
            this.Model = model;
            this.ObjectsTypesLink = objectsTypesLink;
            this.AttributeType = model.AttributesTypes.GetById(data.AttributeTypeId);
            this.IsValueRequired = data.IsValueRequired;
            this.IsSystem = data.IsSystem;
            this.Binding = new TechObjectsTypesLinkAttributeBinding(data.Binding);
            this.Restrictions = new TechAttributeRestrictions(data.Restrictions);
            this.Markers = new TechMarkerEnumeration(data.Markers.Select(item => new TechMarker(item, this, model.MarkersTypes.GetById(item.MarkerTypeId))));
            this.VariativeTechnologyOptions = new TechObjectTypeAttributeVariativeTechnologyOptions(data.VariativeTechnologyOptions);
            this.Permissions = new TechPermissionsSet(data.Permissions, this);
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Связь типов объектов, которой принадлежит атрибут.
        /// </summary>
        public ITechObjectsTypesLink ObjectsTypesLink { get; }

        /// <summary>
        /// Тип атрибута.
        /// </summary>
        public ITechAttributeType AttributeType { get; }

        /// <summary>
        /// Обязательность значения.
        /// </summary>
        public bool IsValueRequired { get; }

        /// <summary>
        /// Признак системного атрибута.
        /// </summary>
        public bool IsSystem { get; }

        /// <summary>
        /// Привязка атрибута.
        /// </summary>
        public ITechObjectsTypesLinkAttributeBinding Binding { get; }

        /// <summary>
        /// Ограничения значения атрибута.
        /// </summary>
        public ITechAttributeRestrictions Restrictions { get; }

        /// <summary>
        /// Маркеры атрибута.
        /// </summary>
        public ITechMarkerEnumeration Markers { get; }

        /// <summary>
        /// Настройки вариативных технологий.
        /// </summary>
        public ITechObjectTypeAttributeVariativeTechnologyOptions VariativeTechnologyOptions { get; }

        /// <summary>
        /// Права доступа к атрибуту.
        /// </summary>
        public ITechPermissionsSet Permissions { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectsTypesLinkAttributeDto ToDto() =>
            new TechObjectsTypesLinkAttributeDto
            {
                AttributeTypeId = AttributeType.Id,
                IsValueRequired = IsValueRequired,
                IsSystem = IsSystem,
                Binding = Binding.ToDto(),
                Restrictions = Restrictions.ToDto(),
                Markers = Markers.Select(item => item.ToDto()).ToList(),
                VariativeTechnologyOptions = VariativeTechnologyOptions.ToDto(),
                Permissions = Permissions.ToDto()
            };

        #endregion
    }
}
