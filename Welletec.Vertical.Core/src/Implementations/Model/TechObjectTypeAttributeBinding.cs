namespace Welletec.Vertical.Core.Implementations.Model
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет привязку атрибута типа объекта.
    /// </summary>
    internal class TechObjectTypeAttributeBinding : ITechObjectTypeAttributeBinding
    {
        public TechObjectTypeAttributeBinding(TechObjectTypeAttributeBindingDto data)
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
        public TechObjectTypeAttributeBindingDto ToDto() => new TechObjectTypeAttributeBindingDto { Type = Type };

        #endregion
    }
}
