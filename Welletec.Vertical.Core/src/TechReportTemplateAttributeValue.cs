/*
 * A name and value pair of report template attributes, copied from a dto and turned back into one
 * by ToDto. Explicit interface members forward to the public properties.
 */
namespace Welletec.Vertical.Core
{
    public class TechReportTemplateAttributeValue : ITechReportTemplateAttributeValue
    {
        public TechReportTemplateAttributeValue(TechReportTemplateAttributeValueDto dto)
        {
            // Neither string is checked, so null or empty names and values pass through unchanged,
            // and duplicate names are not detected here.
            Name = dto.Name;
            Value = dto.Value;
        }

        #region Public properties

        public string Name { get; }

        public string Value { get; }

        #endregion Public properties

        #region Public methods

        public TechReportTemplateAttributeValueDto ToDto()
        {
            return new()
            {
                Name = Name,
                Value = Value
            };
        }

        #endregion Public methods

        #region Explicit interface implementations

        /// <summary>
        /// These forward to the public members, so the interface and the class give the same
        /// results.
        /// </summary>
        string ITechReportTemplateAttributeValue.Name => Name;

        string ITechReportTemplateAttributeValue.Value => Value;

        TechReportTemplateAttributeValueDto ITechReportTemplateAttributeValue.ToDto()
        {
            return ToDto();
        }

        #endregion Explicit interface implementations
    }
}
