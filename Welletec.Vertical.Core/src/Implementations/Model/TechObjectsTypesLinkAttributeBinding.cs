namespace Welletec.Vertical.Core.Implementations.Model
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет привязку атрибута связи типов объектов.
    /// </summary>
    internal class TechObjectsTypesLinkAttributeBinding : ITechObjectsTypesLinkAttributeBinding
    {
        public TechObjectsTypesLinkAttributeBinding(TechObjectsTypesLinkAttributeBindingDto data)
        {
            this.Type = data.Type;
        }

        #region Implementations

        /// <summary>
        /// Тип привязки атрибута.
        /// </summary>
        public TechAttributeTypeBindingType Type { get; set; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechObjectsTypesLinkAttributeBindingDto ToDto() => new TechObjectsTypesLinkAttributeBindingDto { Type = Type };

        #endregion
    }
}
