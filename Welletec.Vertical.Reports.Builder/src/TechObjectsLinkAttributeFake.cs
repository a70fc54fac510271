/*
 * Wraps a link attribute so that its value and display text can change in memory without writing
 * to the source attribute. The constructor copies the source's value and display text. SetValue
 * and ClearValue change only these fields, while identity, type and read-only state are read
 * through from the source each time.
 */
using Welletec.ComplexValues;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder
{
    internal class TechObjectsLinkAttributeFake : ITechObjectsLinkAttribute
    {
        readonly ITechObjectsLinkAttribute _Source;
        ComplexValue _ComplexValue;
        string _DisplayValue;

        public TechObjectsLinkAttributeFake(ITechObjectsLinkAttribute source, ITechObjectsLink link) 
        {
            _Source = source;
            Link = link;
            // A copy, so the Clear call in ClearValue does not touch the source attribute's value;
            // after SetValue, however, the field holds the caller's own instance.
            _ComplexValue = ComplexValueFactory.CreateCopy(source.Value);
            _DisplayValue = source.DisplayValue;
        }

        public int Id => _Source.Id;

        public ITechObjectsLink Link { get; }

        public ITechObjectsTypesLinkAttribute ObjectsTypesLinkAttribute => _Source.ObjectsTypesLinkAttribute;

        public ComplexValue Value => _ComplexValue;

        public string DisplayValue => _DisplayValue;

        public string? ExternalId => _Source.ExternalId;

        public bool IsReadOnly => _Source.IsReadOnly;

        public Task SetValue(ComplexValue value, CancellationToken cancellationToken)
        {
            _ComplexValue = value;
            // Display text is capped at 255 characters: a value whose short form is 300 characters
            // keeps its first 255, and a 40-character one is kept whole.
            _DisplayValue = (value.ToString("S") ?? string.Empty)[..Math.Min(value.ToString("S").Length, 255)];

            return Task.CompletedTask;
        }

        public Task ClearValue(CancellationToken cancellationToken)
        {
            // Clears the value and the display text.
            _ComplexValue.Clear();
            _DisplayValue = string.Empty;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Name and type come from the source's attribute type, but Value and DisplayValue reflect
        /// any SetValue or ClearValue made on this wrapper.
        /// </summary>
        public TechObjectsLinkAttributeDto ToDto()
        {
            return new TechObjectsLinkAttributeDto
            {
                Id = Id,
                Name = ObjectsTypesLinkAttribute.AttributeType.Name,
                AttributeTypeId = ObjectsTypesLinkAttribute.AttributeType.Id,
                ValueType = ObjectsTypesLinkAttribute.AttributeType.ValueType,
                Value = ComplexValueConverter.ToDto(Value)!,
                DisplayValue = DisplayValue,
                ExternalId = ExternalId,
                IsReadOnly = IsReadOnly
            };
        }
    }
}
