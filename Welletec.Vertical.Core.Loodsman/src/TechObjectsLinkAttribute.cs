/*
 * Represents one attribute value on a tech object link. It is built from a DTO and its owning
 * TechObjectsLink, and it writes changes through the owner's repository client. The constructor
 * finds the attribute definition on the owner's type link by attribute type id. It starts from an
 * empty value of that definition's type unless the DTO carries a value. SetValue turns the value
 * into a string according to its value type and sends it with the simple or business-object
 * request, depending on the binding. It asks for deletion when the string is empty and sets a
 * separate display value for large strings and images. File values are uploaded as raw bytes
 * instead. SetValue and ClearValue only change the server side; Value and DisplayValue keep what
 * the constructor set.
 */
using System.Globalization;
using Welletec.ComplexValues;
using Welletec.Measurements;
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectsLinkAttribute : ITechObjectsLinkAttribute      
{
    public TechObjectsLinkAttribute(
        TechObjectsLinkAttributeDto data,
        TechObjectsLink owner)
    {
        this.Id = data.Id;
        this.Link = owner;
        // First throws if the owner's type link has no attribute with the DTO's attribute type id.
        // The DTO must therefore describe an attribute of that type link.
        this.ObjectsTypesLinkAttribute = owner.ObjectsTypesLink.Attributes.First(item => item.AttributeType.Id == data.AttributeTypeId);
        // The empty typed value makes Value non-null even when the DTO carries no value.
        this.Value = ComplexValueFactory.CreateByType(this.ObjectsTypesLinkAttribute.AttributeType.ValueType);
        if (data.Value != null)
        {
            // The DTO value must already be a ComplexValue; any other runtime type makes this cast
            // throw.
            this.Value = (ComplexValue)data.Value;
        }
        this.DisplayValue = data.DisplayValue;
        this.ExternalId = data.ExternalId;
        this.IsReadOnly = data.IsReadOnly;
    }
    
    #region Особенности реализации

    /// <inheritdoc />
    public TechObjectsLink Link { get; }

    #endregion
    
    #region ITechObjectsLinkAttribute

    /// <inheritdoc />
    int ITechObjectsLinkAttribute.Id
    {
        get { return this.Id; }
    }
    
    /// <inheritdoc cref="ITechObjectsLinkAttribute.Id"/>
    public int Id { get; }

    /// <inheritdoc />
    ITechObjectsLink ITechObjectsLinkAttribute.Link
    {
        get { return this.Link; }
    }

    /// <inheritdoc />
    ITechObjectsTypesLinkAttribute ITechObjectsLinkAttribute.ObjectsTypesLinkAttribute
    {
        get { return this.ObjectsTypesLinkAttribute; }
    }

    /// <inheritdoc cref="ITechObjectsLinkAttribute.ObjectsTypesLinkAttribute"/>
    public ITechObjectsTypesLinkAttribute ObjectsTypesLinkAttribute { get; }

    /// <inheritdoc />
    ComplexValue ITechObjectsLinkAttribute.Value
    {
        get { return this.Value; }
    }
    
    /// <inheritdoc cref="ITechObjectsLinkAttribute.Value"/>
    public ComplexValue Value { get; }

    /// <inheritdoc />
    string? ITechObjectsLinkAttribute.DisplayValue
    {
        get { return this.DisplayValue; }
    }
    
    /// <inheritdoc cref="ITechObjectsLinkAttribute.DisplayValue"/>
    public string? DisplayValue { get; }

    /// <inheritdoc />
    string? ITechObjectsLinkAttribute.ExternalId
    {
        get { return this.ExternalId; }
    }
    
    /// <inheritdoc cref="ITechObjectsLinkAttribute.ExternalId"/>
    public string? ExternalId { get; }

    /// <inheritdoc />
    bool ITechObjectsLinkAttribute.IsReadOnly
    {
        get { return this.IsReadOnly; }
    }

    /// <inheritdoc cref="ITechObjectsLinkAttribute.IsReadOnly"/>
    public bool IsReadOnly { get; }

    /// <inheritdoc />
    async Task ITechObjectsLinkAttribute.SetValue(ComplexValue value, CancellationToken cancellationToken)
    {
        await this.SetValue(value, cancellationToken);
    }
    
    /// <inheritdoc cref="ITechObjectsLinkAttribute.SetValue(ComplexValue, CancellationToken)"/>
    public async Task SetValue(ComplexValue value, CancellationToken cancellationToken)
    {
        // These defaults are used for value types the switch does not list. Such types leave
        // stringValue null, which later turns the update into a delete.
        string? stringValue = null;
        var measurementUnitId = string.Empty;
        var isClob = false;
        
        switch (this.ObjectsTypesLinkAttribute.AttributeType.ValueType)
        {
            // String, Boolean and Vocabulary values are sent as their plain ToString text.
            case ComplexValueType.String:
            case ComplexValueType.Boolean:
            case ComplexValueType.Vocabulary: 
                stringValue = value.ToString();
                break;
            
            // Large strings are flagged as CLOB so their display value is set in a second request.
            case ComplexValueType.StringLarge: 
                stringValue = value.ToString();
                isClob = true;
                break;
            
            case ComplexValueType.Integer:
                var integerValue = (IntegerValue)value;
                var intValue = integerValue.Value;
                // Without a unit, the integer uses the current culture's formatting.
                stringValue = intValue.ToString();
                if (!string.IsNullOrEmpty(integerValue.MeasurementUnitId))
                {
                    // With a unit, the value is converted through that unit and formatted
                    // invariantly. If the unit id is not in the directory, stringValue becomes
                    // null and the request below deletes the attribute.
                    var unit = UnitsDirectory.Instance.FindUnit(integerValue.MeasurementUnitId);
                    stringValue = unit?.Convert(integerValue.Value, true).ToString(CultureInfo.InvariantCulture);
                }
                // The unit id is passed on even when it is empty.
                measurementUnitId = integerValue.MeasurementUnitId;
                break;
            
            case ComplexValueType.Double:
                var doubleValue = (DoubleValue)value;
                var floatingPointValue = doubleValue.Value;
                // Invariant formatting keeps a dot separator whatever the server locale, so 1.5 is
                // sent as "1.5".
                stringValue = floatingPointValue.ToString(CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(doubleValue.MeasurementUnitId))
                {
                    var unit = UnitsDirectory.Instance.FindUnit(doubleValue.MeasurementUnitId);
                    stringValue = unit?.Convert(doubleValue.Value, true).ToString(CultureInfo.InvariantCulture);
                }
                measurementUnitId = doubleValue.MeasurementUnitId;
                break;
            
            case ComplexValueType.ImageBmp:
            case ComplexValueType.ImageGif:
            case ComplexValueType.ImageIcon:
            case ComplexValueType.ImageJpeg:
            case ComplexValueType.ImagePng:
            case ComplexValueType.ImageTiff:
            case ComplexValueType.ImageWmf:
            case ComplexValueType.ImageDraw:
            case ComplexValueType.ImageRaw:
            case ComplexValueType.ImageSvg:
                // Image bytes travel as Base64 text and are flagged as CLOB so a display value
                // follows.
                stringValue = Convert.ToBase64String(value.ToByteArray());
                isClob = true;
                break;
                
            case ComplexValueType.File:
                // Files bypass the string path. The bytes are uploaded by link id and attribute
                // name, and the ValueType check below skips every other request.
                await this.Link.Repository.LoodsmanClient.Pdm.UploadLinkAttrValueFromFileAsync(this.Link.Id, this.ObjectsTypesLinkAttribute.AttributeType.Name, value.ToByteArray(), false, cancellationToken);
                break; 
        }
        
        if (this.ObjectsTypesLinkAttribute.AttributeType.ValueType != ComplexValueType.File)
        {
            // Simple bindings use the plain link attribute request. Any other binding uses the
            // business-object variant, which also needs the link type name, with rule id 0 and an
            // empty location.
            if (this.ObjectsTypesLinkAttribute.Binding.Type == TechAttributeTypeBindingType.Simple)
            {
                var linkValueInput = new UpLinkAttrValueInputDto
                {
                    AttrName = this.ObjectsTypesLinkAttribute.AttributeType.Name,
                    AttrValue = stringValue ?? string.Empty,
                    UnitId = measurementUnitId,
                    LinkId = this.Link.Id,
                    DeleteAttr = false
                };
                // A null or empty string turns the request into a delete. An empty String value
                // therefore clears the attribute rather than storing "".
                if (String.IsNullOrEmpty(stringValue))
                {
                    linkValueInput.DeleteAttr = true;
                }
                await this.Link.Repository.LoodsmanClient.EditObject.UpLinkAttrValueAsync(linkValueInput, cancellationToken);
            }
            else
            {
                var linkValueInput = new UpLinkAttrValueForBoInputDto()
                {
                    AttrName = this.ObjectsTypesLinkAttribute.AttributeType.Name,
                    AttrValue = stringValue ?? string.Empty,
                    UnitId = measurementUnitId,
                    LinkId = this.Link.Id,
                    DeleteAttr = false,
                    BindingRuleId = 0,
                    LinkType = this.ObjectsTypesLinkAttribute.ObjectsTypesLink.LinkType.Name,
                    Location = string.Empty
                };
                // The same delete rule applies for non-simple bindings.
                if (String.IsNullOrEmpty(stringValue))
                {
                    linkValueInput.DeleteAttr = true;
                }
                await this.Link.Repository.LoodsmanClient.EditObject.UpLinkAttrValueForBoAsync(linkValueInput, cancellationToken);
            }
            
            // для больших строковых полей и изображений отображаемое значение задается отдельно
            if (isClob)
            {
                // The "S" form of the value serves as the display text and is cut to its first 255
                // characters. For example, 300 characters keep only characters 1 to 255.
                var displayValue = value.ToString("S");
                if (displayValue.Length > 255)
                {
                    displayValue = displayValue.Substring(0, 255);
                }
            
                var setDisplayValue = new SetLinkBlobAttrDisplayValueInputDto
                {
                    LinkId = this.Link.Id,
                    AttrName = this.ObjectsTypesLinkAttribute.AttributeType.Name,
                    AttrDisplayName = displayValue ?? string.Empty
                };
            
                // This request runs only after the value itself has been written.
                await this.Link.Repository.LoodsmanClient.EditObject.SetLinkBlobAttrDisplayValue(setDisplayValue, cancellationToken);
            }
        }
    }

    /// <inheritdoc />
    async Task ITechObjectsLinkAttribute.ClearValue(CancellationToken cancellationToken)
    {
        await this.ClearValue(cancellationToken);
    }
    
    /// <inheritdoc cref="ITechObjectsLinkAttribute.ClearValue"/>
    public async Task ClearValue(CancellationToken cancellationToken)
    {
        // ClearValue uses the simple-binding request whatever the attribute's binding, and it
        // sends no unit id.
        var linkValueInput = new UpLinkAttrValueInputDto
        {
            AttrName = this.ObjectsTypesLinkAttribute.AttributeType.Name,
            AttrValue = string.Empty,
            LinkId = this.Link.Id,
            DeleteAttr = true
        };
        
        await this.Link.Repository.LoodsmanClient.EditObject.UpLinkAttrValueAsync(linkValueInput, cancellationToken);
    }

    #endregion

    #region Model

    /// <inheritdoc cref="ITechObjectsLinkAttribute.ToDto"/>
    public TechObjectsLinkAttributeDto ToDto()
    {
        // File values are never serialized, and a null Value gives a null DTO value.
        object? valueDto = null;
        if (this.Value!= null && this.ObjectsTypesLinkAttribute.AttributeType.ValueType != ComplexValueType.File)
        {
            valueDto = ComplexValueConverter.ToDto(this.Value);
        }
        
        // For file attributes DisplayValue is replaced with an empty string, matching the omitted
        // value.
        return new TechObjectsLinkAttributeDto()
        {
            Id = this.Id,
            Name = this.ObjectsTypesLinkAttribute.AttributeType.Name,
            AttributeTypeId = this.ObjectsTypesLinkAttribute.AttributeType.Id,
            ValueType = this.ObjectsTypesLinkAttribute.AttributeType.ValueType,
            Value = valueDto,
            DisplayValue = this.ObjectsTypesLinkAttribute.AttributeType.ValueType != ComplexValueType.File ? this.DisplayValue : string.Empty,
            ExternalId = this.ExternalId,
            IsReadOnly = this.IsReadOnly
        };
    }
    
    /// <inheritdoc />
    TechObjectsLinkAttributeDto ITechObjectsLinkAttribute.ToDto()
    {
        return this.ToDto();
    }

    #endregion
}
