/*
 * Builds the attribute values of one link between two objects, starting from the attribute types
 * that the link's type declares and filling them from values fetched from the server. GetAll
 * creates a default entry for each declared type and matches fetched values to entries by name. It
 * then parses each value by its value type, and some types need a second server call for text or
 * binary data. Finally it sets read-only flags from per-state access metadata. GetByName and
 * GetByType search that full list, so each call repeats every server request. GetByNames goes
 * through the repository's batch operations instead, and FillExternalData reloads the whole list
 * after the server fills attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Core.Loodsman.Internals;

namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectsLinkAttributesSource : ITechObjectsLinkAttributesSource
{
    /// <summary>
    /// The link whose attributes are read; its id, link type, first object and repository feed
    /// every server call made here.
    /// </summary>
    private readonly TechObjectsLink _Owner;

    public TechObjectsLinkAttributesSource(TechObjectsLink owner)
    {
        _Owner = owner;
    }

    /// <summary>
    /// Loads the full list through GetAll and returns the first entry whose attribute type name
    /// equals the argument exactly (case-sensitive), or null if none does.
    /// </summary>
    public async Task<ITechObjectsLinkAttribute?> GetByName(string name, CancellationToken cancellationToken)
    {
        var attrs = await GetAll(cancellationToken);
        return attrs.FirstOrDefault(item => item.ObjectsTypesLinkAttribute.AttributeType.Name == name);
    }

    /// <summary>
    /// Compares the attribute type instances themselves with ==, not their names or ids, so a
    /// different instance describing the same type will not match.
    /// </summary>
    public async Task<ITechObjectsLinkAttribute?> GetByType(ITechAttributeType type, CancellationToken cancellationToken)
    {
        var attrs = await GetAll(cancellationToken);
        return attrs.FirstOrDefault(item => item.ObjectsTypesLinkAttribute.AttributeType == type);
    }

    public async Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetAll(CancellationToken cancellationToken)
    {
        // One default entry per declared attribute type, with Id -1 meaning no stored value was
        // matched yet. An entry the server returns nothing for keeps this default value and
        // display text.
        List<TechObjectsLinkAttributeDto> result = _Owner.ObjectsTypesLink.Attributes.Select(item =>
        {
            var complexValue = ComplexValueFactory.Create(item.AttributeType);
            return new TechObjectsLinkAttributeDto
            {
                Id = -1,
                AttributeTypeId = item.AttributeType.Id,
                ValueType = item.AttributeType.ValueType,
                Value = complexValue,
                DisplayValue = complexValue.ToString() ?? string.Empty
            };
        }).ToList();
        var attributesValues = await _Owner.Repository.LoodsmanClient.ObjectInfo.GetLinkAttributes2Async(_Owner.Id, 0, cancellationToken);
        foreach (var attrSource in attributesValues)
        {
            // Server values are matched to declared types by name and then to entries by type id;
            // values whose name is not declared on the link type are skipped. If two declared
            // types shared a name, only the first would receive the value.
            var attrType = _Owner.ObjectsTypesLink.Attributes.FirstOrDefault(item => item.AttributeType.Name == attrSource.Name);
            if (attrType != null)
            {
                var attribute = result.Find(item => item.AttributeTypeId == attrType.AttributeType.Id);
                if (attribute != null)
                {
                    attribute.Id = attrSource.Id;
                    attribute.ExternalId = attrSource.Location;
                    string value = attrSource.Value;
                    // Only numeric types that carry a unit switch to BaseValue. For example, an
                    // Integer value with a unit GUID is parsed from BaseValue, while a String with
                    // a unit still uses Value.
                    if (!string.IsNullOrEmpty(attrSource.UnitGuid))
                        if (attribute.ValueType == ComplexValues.ComplexValueType.Integer ||
                            attribute.ValueType == ComplexValues.ComplexValueType.Double)
                        {
                            value = attrSource.BaseValue;
                        }
                    await ParseAttributeValue(attribute, value, attrSource.UnitGuid, cancellationToken);
                }
            }
        }
        // Runs after every value is parsed and covers all entries, including those still holding
        // defaults.
        await FillIsReadOnly(result, cancellationToken);
        return result.Select(item => new TechObjectsLinkAttribute(item, _Owner)).ToList();
    }

    public async Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetByNames(ICollection<string> attributesNames, CancellationToken cancellationToken)
    {
        // An empty name list returns an empty list without touching the repository.
        if (!attributesNames.Any())
        {
            return new List<ITechObjectsLinkAttribute>();
        }
        // Filters the whole model's attribute types, not just those declared on this link type;
        // names with no matching type are dropped without error.
        var allAttrTypes = _Owner.Repository.Model.AttributesTypes.Where(item => attributesNames.Contains(item.Name)).ToList();
        return await _Owner.Repository.BatchOperations.GetLinksAttributesValues([_Owner], allAttrTypes, cancellationToken);
    }

    private async Task FillIsReadOnly(List<TechObjectsLinkAttributeDto> attributes, CancellationToken cancellationToken)
    {
        // Access metadata is requested for the exact combination of both object types and the link
        // type, and it is fetched once for all entries.
        var infos = await _Owner.Repository.LoodsmanClient.Metadata.GetLinkAttrFor2Mode3OutputAsync(_Owner.ObjectsTypesLink.ObjectType1.Name, _Owner.ObjectsTypesLink.ObjectType2.Name, _Owner.ObjectsTypesLink.LinkType.Name, cancellationToken);
        foreach (var attribute in attributes)
        {
            var attrType = _Owner.ObjectsTypesLink.Attributes.FirstOrDefault(item => item.AttributeType.Id == attribute.AttributeTypeId);
            if (attrType != null)
            {
                // Picks the metadata row for this attribute in the first object's current state;
                // if that object has no state, the row's StateId is compared with null.
                var infoByState = infos.FirstOrDefault(item => item.AttributeName == attrType.AttributeType.Name && item.StateId == _Owner.Object1.State?.ExternalId);
                if (infoByState == null)
                {
                    // Without state-specific metadata, the entry is read-only when the first
                    // object is read-only or the attribute type is not bound.
                    attribute.IsReadOnly = _Owner.Object1.IsReadOnly || attrType.Binding.Type == TechAttributeTypeBindingType.NotBound;
                }
                else
                {
                    // Editable only when all of these hold: the type is bound, the role's access
                    // level is above 1, the context has a checkout, and the first object is either
                    // not checked out or is checked out in that same checkout. For example, a
                    // context checkout of 5 and an object checkout of 7 give read-only, while an
                    // object checkout of 0 allows editing.
                    bool isEditable = attrType.Binding.Type != TechAttributeTypeBindingType.NotBound && infoByState.AccessLevelByRole > 1 && _Owner.Repository.Context.CheckoutId != 0 && (_Owner.Object1.CheckoutId == 0 || _Owner.Object1.CheckoutId == _Owner.Repository.Context.CheckoutId);
                    attribute.IsReadOnly = !isEditable;
                }
            }
        }
    }

    private async Task ParseAttributeValue(TechObjectsLinkAttributeDto attribute, string value, string unitGuid, CancellationToken cancellationToken)
    {
        // Value types not handled below keep the default value and display text from GetAll,
        // though their Id and ExternalId are still updated.
        switch (attribute.ValueType)
        {
            case ComplexValues.ComplexValueType.String:
            case ComplexValues.ComplexValueType.DateTimePeriod:
            case ComplexValues.ComplexValueType.UserSelect:
                // A null value becomes an empty string, and the complex value is rebuilt from that
                // text.
                attribute.DisplayValue = value ?? string.Empty;
                attribute.Value = ComplexValueFactory.Create(attribute.ValueType, attribute.DisplayValue);
                break;
            case ComplexValues.ComplexValueType.Integer:
                {
                    var integer = new ComplexValues.IntegerValue();
                    if (!string.IsNullOrEmpty(value))
                    {
                        // int.Parse uses the current culture and throws on non-integer text, which
                        // propagates out of GetAll. Empty text leaves a default IntegerValue with
                        // no unit.
                        integer.Value = int.Parse(value);
                        if (!string.IsNullOrEmpty(unitGuid))
                            integer.MeasurementUnitId = unitGuid;
                    }
                    attribute.Value = integer;
                    attribute.DisplayValue = integer.ToString();
                }
                break;
            case ComplexValues.ComplexValueType.Double:
                {
                    var dbl = new ComplexValues.DoubleValue();
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Invariant culture with NumberStyles.Any, so "1.5" parses as 1.5 on any
                        // machine locale; unparseable text still throws.
                        dbl.Value = double.Parse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        if (!string.IsNullOrEmpty(unitGuid))
                            dbl.MeasurementUnitId = unitGuid;
                    }
                    attribute.Value = dbl;
                    attribute.DisplayValue = dbl.ToString();
                }
                break;
            case ComplexValues.ComplexValueType.TextValue:
                {
                    // The model supplies the type name by id, and the text content is then fetched
                    // by that name and the link id.
                    string typeName = _Owner.Repository.Model.AttributesTypes.GetById(attribute.AttributeTypeId)?.Name ?? string.Empty;
                    var textValueData = await _Owner.Repository.LoodsmanClient.ObjectInfo.TextPlainValue2Async(_Owner.Id, typeName, cancellationToken);
                    // With no text data, Value becomes null while DisplayValue keeps the default
                    // text set in GetAll.
                    if (textValueData == null)
                    {
                        attribute.Value = null;
                        break;
                    }

                    attribute.DisplayValue = value ?? string.Empty;
                    attribute.Value = new ComplexValues.TextValue
                    {
                        Value = textValueData.TextPlainValue
                    };

                    attribute.DisplayValue = attribute.Value?.ToString() ?? string.Empty;
                }
                break;
            case ComplexValues.ComplexValueType.Blob:
            case ComplexValues.ComplexValueType.RichTextValue:
            case ComplexValues.ComplexValueType.Currency:
            case ComplexValues.ComplexValueType.Percent:
            case ComplexValues.ComplexValueType.BlockSize:
            case ComplexValues.ComplexValueType.RelativeTemperature:
            case ComplexValues.ComplexValueType.DistanceTemperatureGradient:
            case ComplexValues.ComplexValueType.FlangesDimensions:
            case ComplexValues.ComplexValueType.PipeIntensity:
            case ComplexValues.ComplexValueType.PipeEllipticity:
            case ComplexValues.ComplexValueType.ViewAngle:
                {
                    string typeName = _Owner.Repository.Model.AttributesTypes.GetById(attribute.AttributeTypeId)?.Name ?? string.Empty;
                    // Only the first returned record is used; if there is none, Value becomes null
                    // and DisplayValue keeps its default.
                    var blobValueData = (await _Owner.Repository.LoodsmanClient.ObjectInfo.GetAttrBlobValueByIdAsync(0, typeName, _Owner.Id, cancellationToken))?.FirstOrDefault();
                    if (blobValueData == null)
                    {
                        attribute.Value = null;
                        break;
                    }
                    // For Blob, Data is decoded from Base64 once. For the other listed types, Data
                    // is decoded, the bytes are read as UTF-8 text, and that text is decoded from
                    // Base64 again. Any decoding or factory failure is caught, leaving Value null
                    // and DisplayValue at its default.
                    try
                    {
                        byte[] wrapper = System.Convert.FromBase64String(blobValueData.Data);
                        var binaryValue = System.Convert.FromBase64String(attribute.ValueType == ComplexValues.ComplexValueType.Blob ? blobValueData.Data : System.Text.Encoding.UTF8.GetString(wrapper));
                        attribute.Value = ComplexValues.ComplexValueFactory.CreateFromByteArray(attribute.ValueType, binaryValue);
                    }
                    catch
                    {
                        attribute.Value = null;
                        break;
                    }
                    attribute.DisplayValue = attribute.Value?.ToString() ?? string.Empty;
                }
                break;
        }
    }

    private async Task<IReadOnlyList<TechObjectLinkAttributeFillExternalDataResultDto>> FillExternalData(ICollection<string> attributeNames, string location, CancellationToken cancellationToken)
    {
        // The server fills the named attributes of this link from the given location and returns
        // per-attribute outcomes.
        var fillInfos = await _Owner.Repository.LoodsmanClient.EditObject.SetIndependentLinkAttributesAsync(new()
        {
            Location = location,
            AttributeNames = attributeNames.ToList(),
            LinkId = _Owner.Id
        }, cancellationToken);
        // Reloads every attribute afterwards so that the results carry the values as stored after
        // filling.
        var attrs = await GetAll(cancellationToken);
        List<TechObjectLinkAttributeFillExternalDataResultDto> result = new List<TechObjectLinkAttributeFillExternalDataResultDto>();
        foreach (string attributeName in attributeNames)
        {
            // A name the server reports nothing for, or a null outcome list, counts as filled with
            // an empty error. Attribute is null when the link type declares no attribute of that
            // name.
            var fillInfo = fillInfos?.FirstOrDefault(item => item.Name == attributeName);
            var attribute = attrs.FirstOrDefault(item => item.ObjectsTypesLinkAttribute.AttributeType.Name == attributeName);
            result.Add(new()
            {
                Attribute = attribute,
                WasFilled = string.IsNullOrEmpty(fillInfo?.Error),
                ErrorMessage = string.IsNullOrEmpty(fillInfo?.Error) ? string.Empty : fillInfo.Error
            });
        }
        return result;
    }

    async Task<ITechObjectsLinkAttribute?> ITechObjectsLinkAttributesSource.GetByName(string name, CancellationToken cancellationToken)
    {
        return await GetByName(name, cancellationToken);
    }

    async Task<ITechObjectsLinkAttribute?> ITechObjectsLinkAttributesSource.GetByType(ITechAttributeType type, CancellationToken cancellationToken)
    {
        return await GetByType(type, cancellationToken);
    }

    /// <summary>
    /// Returns GetAll's task directly, without an async wrapper, unlike the other forwarding
    /// members.
    /// </summary>
    Task<IReadOnlyList<ITechObjectsLinkAttribute>> ITechObjectsLinkAttributesSource.GetAll(CancellationToken cancellationToken)
    {
        return GetAll(cancellationToken);
    }

    async Task<IReadOnlyList<ITechObjectsLinkAttribute>> ITechObjectsLinkAttributesSource.GetByNames(ICollection<string> attributesNames, CancellationToken cancellationToken)
    {
        return await GetByNames(attributesNames, cancellationToken);
    }

    async Task<IReadOnlyList<TechObjectLinkAttributeFillExternalDataResultDto>> ITechObjectsLinkAttributesSource.FillExternalData(ICollection<string> attributesNames, string location, CancellationToken cancellationToken)
    {
        return await FillExternalData(attributesNames, location, cancellationToken);
    }
}
