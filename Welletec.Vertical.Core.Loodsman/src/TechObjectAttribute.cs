namespace Welletec.Vertical.Core.Loodsman
{
    using System.Globalization;
    using Welletec.ComplexValues;
    using Welletec.Measurements;
    using Welletec.Vertical.Loodsman;

    /// <summary>
    /// Represents the attribute for a database object.
    /// </summary>
    internal class TechObjectAttribute : ITechObjectAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TechObjectAttribute"/> class.
        /// </summary>
        /// <param name="data">The attribute DTO.</param>
        /// <param name="owner">The attribute owner.</param>
        public TechObjectAttribute(TechObjectAttributeDto data, TechObject owner)
        {
            this.Object = owner;
            // First throws if the owner's type has no attribute with this attribute type id, so
            // the owner's type must already list every attribute the DTO refers to.
            this.ObjectTypeAttribute = owner.Type.Attributes.First(item => item.AttributeType.Id == data.AttributeTypeId);
            this.Id = data.Id;
            // Value stays null when the DTO carries no value. ToDto then also returns a null
            // value.
            if (data.Value != null)
            {
                this.Value = (ComplexValue)data.Value;
            }
            
            this.DisplayValue = data.DisplayValue;
            this.ExternalId = data.ExternalId;
            this.IsReadOnly = data.IsReadOnly;
        }

        /// <summary>
        /// Gets the attribute owner.
        /// </summary>
        public TechObject Object { get; }

        /// <summary>
        /// Gets the object type attribute.
        /// </summary>
        public ITechObjectTypeAttribute ObjectTypeAttribute { get; }

        /// <summary>
        /// Gets the attribute identifier.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Gets the attribute value.
        /// </summary>
        public ComplexValue? Value { get; }

        /// <summary>
        /// Gets the attribute display value.
        /// </summary>
        public string? DisplayValue { get; }

        /// <summary>
        /// Gets the attribute external (file) identifier.
        /// </summary>
        public string? ExternalId { get; }

        /// <summary>
        /// Gets a value indicating whether the attribute is read-only.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Sets the attribute value asynchronously.
        /// </summary>
        /// <param name="value">The attribute value.</param>
        /// <param name="cancellationToken">The cancellation token or default value if the operation is not cancellable.</param>
        public async Task SetValue(ComplexValue value, CancellationToken cancellationToken)
        {
            // stringValue stays null for any value type not listed below, and is then sent as an
            // empty string with Delete left false.
            string? stringValue = null;
            // An empty unit id is sent for every type except Integer and Double.
            string measurementUnitId = string.Empty;
            bool isRich = false;
            switch (this.ObjectTypeAttribute.AttributeType.ValueType)
            {
                case ComplexValueType.Boolean:
                case ComplexValueType.String:
                case ComplexValueType.DateTime:
                case ComplexValueType.Guid:
                    // Boolean, String, DateTime and Guid values are sent as their default string form, with
                    // no unit.
                    stringValue = value.ToString();
                    break;

                case ComplexValueType.Text:
                    stringValue = value.ToString();
                    // Text is sent as plain text but still gets a separate short display value.
                    isRich = true;
                    break;

                case ComplexValueType.Integer:
                    var integerValue = (IntegerValue)value;
                    // Without a unit id the plain number is sent and IdUnit is left as the unit id
                    // it had (null or empty).
                    var integerText = integerValue.Value.ToString();
                    if (!string.IsNullOrEmpty(integerValue.MeasurementUnitId))
                    {
                        var u = UnitsDirectory.Instance.FindUnit(integerValue.MeasurementUnitId);
                        // When a unit id is present, the number is passed through that unit's
                        // Convert before it is sent. If FindUnit returns null, integerText becomes
                        // null, and AttrValue is then sent as an empty string rather than the
                        // unconverted number.
                        integerText = u?.Convert(integerValue.Value, true).ToString(CultureInfo.InvariantCulture);
                    }

                    stringValue = integerText;
                    measurementUnitId = integerValue.MeasurementUnitId;
                    break;

                case ComplexValueType.Double:
                    var doubleValue = (DoubleValue)value;
                    // Invariant culture gives the same text on every machine, for example 1.5
                    // rather than "1,5" under a culture that uses a decimal comma.
                    var doubleText = doubleValue.Value.ToString(CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(doubleValue.MeasurementUnitId))
                    {
                        var u = UnitsDirectory.Instance.FindUnit(doubleValue.MeasurementUnitId);
                        // Same rule as for integers: if the unit is not found, doubleText becomes
                        // null and an empty value is sent. The invariant culture keeps the decimal
                        // separator a dot whatever the machine locale is.
                        doubleText = u?.Convert(doubleValue.Value, true).ToString(CultureInfo.InvariantCulture);
                    }

                    stringValue = doubleText;
                    measurementUnitId = doubleValue.MeasurementUnitId;
                    break;

                case ComplexValueType.HtmlText:
                case ComplexValueType.CdRecord:
                case ComplexValueType.JointY:
                case ComplexValueType.JointZ:
                case ComplexValueType.Sketch:
                case ComplexValueType.ManagedBlock:
                case ComplexValueType.Geometry2:
                case ComplexValueType.BlockContent:
                case ComplexValueType.PropertiesCollection:
                case ComplexValueType.Matrix:
                    // Rich binary values are sent as Base64 text of their serialized bytes. The
                    // short display text is stored separately below, because isRich is set.
                    stringValue = Convert.ToBase64String(value.ToByteArray());
                    isRich = true;
                    break;

                case ComplexValueType.Blob:
                case ComplexValueType.Binary:
                case ComplexValueType.Stream:
                    // Blob values skip the text update and the display-text step entirely: the
                    // bytes go to the server as file content and the method returns here.
                    await this.Object.Repository.LoodsmanClient.Pdm.UploadAttributeValueFromFileAsync(this.Object.Id, this.ObjectTypeAttribute.AttributeType.Name, false, value.ToByteArray(), cancellationToken);
                    return;
            }

            // Attributes bound to the object itself go through UpAttrValueById. All other bindings
            // use the business-object variant, which also carries a binding rule id and a
            // location.
            if (this.ObjectTypeAttribute.Binding.Type == TechAttributeTypeBindingType.Object)
            {
                var data = new UpAttrValueByIdInputDto
                {
                    AttrName = this.ObjectTypeAttribute.AttributeType.Name,
                    AttrValue = stringValue ?? string.Empty,
                    IdUnit = measurementUnitId,
                    IdVersion = this.Object.Id,
                    Delete = false
                };

                await this.Object.Repository.LoodsmanClient.EditObject.UpAttrValueByIdAsync(data, cancellationToken);
            }
            else
            {
                var data = new UpAttrValueForBoByIdInputDto
                {
                    AttrName = this.ObjectTypeAttribute.AttributeType.Name,
                    AttrValue = stringValue ?? string.Empty,
                    IdUnit = measurementUnitId,
                    IdVersion = this.Object.Id,
                    Delete = false,
                    BindingRuleId = 0,
                    Location = string.Empty
                };

                await this.Object.Repository.LoodsmanClient.EditObject.UpAttrValueForBoByIdAsync(data, cancellationToken);
            }

            // The display text is written only after the value update has completed, so it is
            // never set if that call throws.
            if (isRich)
            {
                // The display text is capped at 255 characters. For example, a 300-character "S"
                // string is stored as its first 255 characters.
                var charValue = value.ToString("S");
                var setAttrData = new SetBlobAttrDisplayValueInputDto
                {
                    ObjectId = this.Object.Id,
                    AttrName = this.ObjectTypeAttribute.AttributeType.Name,
                    AttrDisplayName = charValue.Length <= 255 ? charValue ?? string.Empty : charValue.Substring(0, 255)
                };

                await this.Object.Repository.LoodsmanClient.EditObject.SetBlobAttrDisplayValue(setAttrData, cancellationToken);
            }
        }

        /// <summary>
        /// Clears the attribute value asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token or default value if the operation is not cancellable.</param>
        public async Task ClearValue(CancellationToken cancellationToken)
        {
            // Clearing always uses the object-binding request with Delete set, whatever the
            // attribute's binding type is.
            var data = new UpAttrValueByIdInputDto
            {
                AttrName = this.ObjectTypeAttribute.AttributeType.Name,
                AttrValue = string.Empty,
                IdUnit = string.Empty,
                IdVersion = this.Object.Id,
                Delete = true
            };

            await this.Object.Repository.LoodsmanClient.EditObject.UpAttrValueByIdAsync(data, cancellationToken);
        }

        /// <summary>
        /// Converts the attribute object to a data transfer object.
        /// </summary>
        /// <returns>The instance of the <see cref="TechObjectAttributeDto"/> class.</returns>
        public TechObjectAttributeDto ToDto()
        {
            // Blob attributes never expose their value or display text in the DTO. Their content
            // is reached through the file upload path instead.
            return new TechObjectAttributeDto
            {
                Id = this.Id,
                Name = this.ObjectTypeAttribute.AttributeType.Name,
                AttributeTypeId = this.ObjectTypeAttribute.AttributeType.Id,
                ValueType = this.ObjectTypeAttribute.AttributeType.ValueType,
                Value = (this.Value != null && this.ObjectTypeAttribute.AttributeType.ValueType != ComplexValueType.Blob) ? ComplexValueConverter.ToDto(this.Value) : null,
                DisplayValue = (this.ObjectTypeAttribute.AttributeType.ValueType != ComplexValueType.Blob) ? this.DisplayValue : string.Empty,
                ExternalId = this.ExternalId,
                IsReadOnly = this.IsReadOnly
            };
        }

        /// <summary>
        /// Gets the attribute identifier.
        /// </summary>
        int ITechObjectAttribute.Id => this.Id;

        /// <summary>
        /// Gets the attribute owner.
        /// </summary>
        ITechObject ITechObjectAttribute.Object => this.Object;

        /// <summary>
        /// Gets the object type attribute.
        /// </summary>
        ITechObjectTypeAttribute ITechObjectAttribute.ObjectTypeAttribute => this.ObjectTypeAttribute;

        /// <summary>
        /// Gets the attribute value.
        /// </summary>
        ComplexValue? ITechObjectAttribute.Value => this.Value;

        /// <summary>
        /// Gets the attribute display value.
        /// </summary>
        string? ITechObjectAttribute.DisplayValue => this.DisplayValue;

        /// <summary>
        /// Gets the attribute external (file) identifier.
        /// </summary>
        string? ITechObjectAttribute.ExternalId => this.ExternalId;

        /// <summary>
        /// Gets a value indicating whether the attribute is read-only.
        /// </summary>
        bool ITechObjectAttribute.IsReadOnly => this.IsReadOnly;

        /// <summary>
        /// Sets the attribute value asynchronously.
        /// </summary>
        /// <param name="value">The attribute value.</param>
        /// <param name="cancellationToken">The cancellation token or default value if the operation is not cancellable.</param>
        async Task ITechObjectAttribute.SetValue(ComplexValue value, CancellationToken cancellationToken)
        {
            // The explicit interface members only forward to the public members, so both paths
            // behave the same.
            await this.SetValue(value, cancellationToken);
        }

        /// <summary>
        /// Clears the attribute value asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token or default value if the operation is not cancellable.</param>
        async Task ITechObjectAttribute.ClearValue(CancellationToken cancellationToken)
        {
            await this.ClearValue(cancellationToken);
        }

        /// <summary>
        /// Converts the attribute object to a data transfer object.
        /// </summary>
        /// <returns>The instance of the <see cref="TechObjectAttributeDto"/> class.</returns>
        TechObjectAttributeDto ITechObjectAttribute.ToDto()
        {
            return this.ToDto();
        }
    }
}
