/*
 * Loads the attribute values of one tech object from the Loodsman client and wraps them as
 * TechObjectAttribute instances. GetAll and GetByNames share one path. Each builds a placeholder
 * DTO per attribute of the owner's type, with Id -1 and the factory default value. Each then
 * requests version info in mode 3, copies each returned entry onto its placeholder through
 * ParseAttributeValue, and sets IsReadOnly with FillIsReadOnly. The single-attribute lookups reuse
 * these loads, and FillExternalData asks the server to fill attributes before reloading them. The
 * only state is the owner object, read on every call; nothing is cached, so each lookup makes
 * fresh server requests.
 */
using System.Globalization;
using Welletec.ComplexValues;
using ComplexValueFactory = Welletec.Vertical.Core.Loodsman.Internals.ComplexValueFactory;
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectAttributesSource : ITechObjectAttributesSource
{
  /// <summary>
  /// Owner whose type, version, state, checkout and repository client drive every request; set once
  /// in the constructor.
  /// </summary>
  private readonly TechObject _Owner;

  public TechObjectAttributesSource(TechObject owner)
  {
    _Owner = owner;
  }

  /// <summary>
  /// Loads only the named attribute through GetByNames and returns null when the owner's type has
  /// no attribute with that name.
  /// </summary>
  public async Task<TechObjectAttribute> GetByName(string name, CancellationToken cancellationToken)
  {
    return (await GetByNames(new List<string>() { name }, cancellationToken))
      .FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType.Name == name);
  }
  
  /// <summary>
  /// Loads every attribute and returns the first whose attribute type equals the given one, or null
  /// if none does.
  /// </summary>
  public async Task<TechObjectAttribute> GetByType(ITechAttributeType type, CancellationToken cancellationToken)
  {
    return (await GetAll(cancellationToken))
      .FirstOrDefault(item => item.ObjectTypeAttribute.AttributeType == type);
  }
  
  /// <summary>
  /// Matches on the server entry's Id copied in during loading; attributes the server sent no entry
  /// for keep Id -1.
  /// </summary>
  public async Task<ITechObjectAttribute> GetById(int id, CancellationToken cancellationToken)
  {
    return (await GetAll(cancellationToken)).FirstOrDefault(atr => atr.Id == id);
  }

  public async Task<IReadOnlyList<TechObjectAttribute>> GetAll(CancellationToken cancellationToken)
  {
    var loodsmanClient = _Owner.Repository.LoodsmanClient;
    // One placeholder per attribute of the owner's type, so attributes missing from the server
    // reply are still returned, with Id -1 and the factory's default value and text.
    var result = _Owner.Type.Attributes
                        .Select(item =>
                         {
                           var defaultValue = ComplexValueFactory.Create(item.AttributeType);
                           return new TechObjectAttributeDto()
                                  {
                                    Id = -1,
                                    AttributeTypeId = item.AttributeType.Id,
                                    ValueType = item.AttributeType.ValueType,
                                    Value = defaultValue,
                                    DisplayValue = defaultValue.ToString() ?? string.Empty,
                                  };
                         })
                        .ToList();

    // Version info is requested in mode 3; OfType keeps only entries of the mode 3 output type and
    // drops the rest.
    var attrSources = (await loodsmanClient.ObjectInfo.GetInfoAboutVersionAsync(_Owner.Type.Name, _Owner.Name, _Owner.Version, _Owner.Id, 3, cancellationToken))
                     .OfType<GetInfoAboutVersionMode3OutputDto>()
                     .ToList();

    foreach (var attrSource in attrSources)
    {
      // Server entries are matched to type attributes by name, then to placeholders by type id; an
      // entry whose name the type lacks is skipped, and if two entries share a name the later one
      // overwrites the earlier.
      var attrType = _Owner.Type.Attributes
                           .FirstOrDefault(item => item.AttributeType.Name == attrSource.Name);

      if (attrType == null)
      {
        continue;
      }

      var attr = result.Find(item => item.AttributeTypeId == attrType.AttributeType.Id);
      if (attr == null)
      {
        continue;
      }

      attr.Id       = attrSource.Id;
      attr.ExternalId = attrSource.Location;

      var value = attrSource.Value;
      // For Integer and Double attributes with a unit, BaseValue is parsed instead of Value; the
      // unit id is still passed on so ParseAttributeValue can record it. Other value types always
      // use Value.
      if (!string.IsNullOrEmpty(attrSource.IdUnit))
      {
        if (attr.ValueType == ComplexValueType.Integer ||
            attr.ValueType == ComplexValueType.Double)
        {
          value = attrSource.BaseValue;
        }
      }

      await ParseAttributeValue(attr, value, attrSource.IdUnit, cancellationToken);
    }

    // Runs after values are filled; it finds each DTO's type attribute through AttributeTypeId.
    await FillIsReadOnly(result, cancellationToken);

    return result.Select(item => new TechObjectAttribute(item, _Owner)).ToList();
  }

  /// <summary>
  /// Sets IsReadOnly on each DTO from the type's mode 13 info, looked up by attribute type external
  /// id and the owner's current state; DTOs whose type id is not among the owner's type attributes
  /// are left unchanged.
  /// </summary>
  private async Task FillIsReadOnly(List<TechObjectAttributeDto> attributes, CancellationToken cancellationToken)
  {
    // Cast, unlike OfType, throws if any returned item is not a mode 13 output DTO.
    var informationAboutTypeMode13 = (await _Owner.Repository.LoodsmanClient.Metadata.GetInfoAboutTypeAsync(_Owner.Type.Name, 13, cancellationToken)).Select(item => item)
       .Cast<GetInfoAboutTypeMode13OutputDto>().ToList();
    foreach (var attribute in attributes)
    {
      var attributeType = _Owner.Type.Attributes.FirstOrDefault(item => item.AttributeType.Id == attribute.AttributeTypeId);

      if (attributeType == null)
      {
        continue;
      }

      var reversePropertyData = informationAboutTypeMode13.FirstOrDefault(item =>
                                  item.Id == attributeType.AttributeType.ExternalId &&
                                  item.StateId == _Owner.State?.ExternalId);

      // Without a matching row, access level and checkout are not checked: the attribute is
      // read-only only if the owner is read-only or the binding is virtual.
      if (reversePropertyData == null)
      {
        attribute.IsReadOnly = _Owner.IsReadOnly || attributeType.Binding.Type == TechAttributeTypeBindingType.Virtual;
        continue;
      }

      // Writable needs all four: a non-virtual binding, AccessLevelByRole above 1, a nonzero
      // current checkout, and an object either not checked out (0) or checked out in that same
      // checkout. Example: access level 2, context checkout 5, object checkout 5 gives writable;
      // object checkout 7, or access level 1, gives read-only.
      var isWritable = attributeType.Binding.Type != TechAttributeTypeBindingType.Virtual &&
                       reversePropertyData.AccessLevelByRole > 1 &&
                       _Owner.Repository.Context.CheckoutId != 0 && (_Owner.CheckoutId == 0 || _Owner.CheckoutId == _Owner.Repository.Context.CheckoutId);

      attribute.IsReadOnly = !isWritable;
    }
  }

  /// <summary>
  /// Same load as GetAll, but placeholders are built only for type attributes whose names are in
  /// attributeNames, and each gets its Name set; requested names the type lacks are simply absent
  /// from the result. An empty collection returns an empty list without any server call.
  /// </summary>
  private async Task<IReadOnlyList<TechObjectAttribute>> GetByNames(ICollection<string> attributeNames, CancellationToken cancellationToken)
  {
    if (!attributeNames.Any())
    {
      return new List<TechObjectAttribute>();
    }

    var loodsmanClient = _Owner.Repository.LoodsmanClient;
    var result = _Owner.Type.Attributes
                        .Where(item => attributeNames.Contains(item.AttributeType.Name))
                        .Select(item =>
                         {
                           var defaultValue = ComplexValueFactory.Create(item.AttributeType);
                           return new TechObjectAttributeDto()
                                  {
                                    Id = -1,
                                    AttributeTypeId = item.AttributeType.Id,
                                    ValueType = item.AttributeType.ValueType,
                                    Value = defaultValue,
                                    DisplayValue = defaultValue.ToString() ?? string.Empty,
                                    Name = item.AttributeType.Name
                                  };
                         })
                        .ToList();

    var attrSources = (await loodsmanClient.ObjectInfo.GetInfoAboutVersionAsync(_Owner.Type.Name, _Owner.Name, _Owner.Version, _Owner.Id, 3, cancellationToken))
                     .OfType<GetInfoAboutVersionMode3OutputDto>()
                     .ToList();

    foreach (var attrSource in attrSources)
    {
      var attrType = _Owner.Type.Attributes
                           .FirstOrDefault(item => item.AttributeType.Name == attrSource.Name);

      if (attrType == null)
      {
        continue;
      }

      var attr = result.Find(item => item.AttributeTypeId == attrType.AttributeType.Id);
      // Entries for attributes that were not requested have no placeholder and are skipped here.
      if (attr == null)
      {
        continue;
      }

      attr.Id       = attrSource.Id;
      attr.ExternalId = attrSource.Location;

      var value = attrSource.Value;
      if (!string.IsNullOrEmpty(attrSource.IdUnit))
      {
        if (attr.ValueType == ComplexValueType.Integer ||
            attr.ValueType == ComplexValueType.Double)
        {
          value = attrSource.BaseValue;
        }
      }

      await ParseAttributeValue(attr, value, attrSource.IdUnit, cancellationToken);
    }

    await FillIsReadOnly(result, cancellationToken);

    return result.Select(item => new TechObjectAttribute(item, _Owner)).ToList();
  }

  /// <summary>
  /// Asks the server to fill the named attributes from location for this version, then reloads them
  /// with GetByNames so each result carries the value after filling, paired with the per-name
  /// outcome.
  /// </summary>
  private async Task<IReadOnlyList<TechObjectAttributeFillExternalDataResultDto>> FillExternalData(ICollection<string> attributeNames, string location, CancellationToken cancellationToken)
  {
    var fillInfos = await _Owner.Repository.LoodsmanClient.EditObject.SetIndependentAttributesAsync(new SetIndependentAttributesInputDto()
                                                                            {
                                                                              Location       = location,
                                                                              AttributeNames = attributeNames.ToList(),
                                                                              VersionId      = _Owner.Id
                                                                            }, cancellationToken);
    var loadedAttributes = await GetByNames(attributeNames, cancellationToken);
    var result           = new List<TechObjectAttributeFillExternalDataResultDto>();
    foreach (var attribute in loadedAttributes)
    {
      // When the server returned no list or no entry for this name, fillInfo is null and the
      // attribute is reported as filled with an empty message.
      var fillInfo = fillInfos?.FirstOrDefault(item => item.Name == attribute.ObjectTypeAttribute.AttributeType.Name);
      result.Add(new TechObjectAttributeFillExternalDataResultDto()
                 {
                   Attribute = attribute,
                   WasFilled = string.IsNullOrEmpty(fillInfo?.Error),
                   ErrorMessage = string.IsNullOrEmpty(fillInfo?.Error)
                                    ? string.Empty
                                    : fillInfo.Error
                 });
    }

    return result;
  }

  /// <summary>
  /// Replaces the DTO's Value and DisplayValue according to its value type; types not listed in the
  /// switch keep the placeholder default. Parse errors in the numeric cases are not caught here.
  /// </summary>
  private async Task ParseAttributeValue(TechObjectAttributeDto attr, string? value, string? idUnit, CancellationToken cancellationToken)
  {
    switch (attr.ValueType)
    {
      case ComplexValueType.Integer:
        var integerValue = new IntegerValue();
        if (!string.IsNullOrEmpty(value))
        {
          // int.Parse uses the current culture and throws on text that is not an integer. An empty
          // value leaves a default IntegerValue with no unit.
          integerValue.Value = int.Parse(value);
          if (!string.IsNullOrEmpty(idUnit))
          {
            integerValue.MeasurementUnitId = idUnit;
          }
        }

        attr.Value = integerValue;
        attr.DisplayValue = integerValue.ToString();
        break;
      case ComplexValueType.Double:
        var doubleValue = new DoubleValue();
        if (!string.IsNullOrEmpty(value))
        {
          // Invariant culture with NumberStyles.Any accepts group separators and exponents, e.g.
          // "1,234.5" gives 1234.5.
          doubleValue.Value = double.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
          if (!string.IsNullOrEmpty(idUnit))
          {
            doubleValue.MeasurementUnitId = idUnit;
          }
        }

        attr.Value = doubleValue;
        attr.DisplayValue = doubleValue.ToString();
        break;
      case ComplexValueType.String:
      case ComplexValueType.Long:
      case ComplexValueType.DateTime:
      case ComplexValueType.Boolean:
        // A null value becomes an empty string, and the factory builds the typed value from that
        // same text.
        attr.DisplayValue = value ?? string.Empty;
        attr.Value = ComplexValueFactory.Create(attr.ValueType, attr.DisplayValue);
        break;
      case ComplexValueType.Text:
        // Text content is fetched by a separate request keyed by the owner id and the attribute
        // type name; when it returns null, Value is cleared and DisplayValue keeps the placeholder
        // text.
        var attributeTypeName =  _Owner.Repository.Model.AttributesTypes.GetById(attr.AttributeTypeId)?.Name ?? string.Empty;
        var textPlainValue    = await _Owner.Repository.LoodsmanClient.ObjectInfo.TextPlainValueAsync(_Owner.Id, attributeTypeName, cancellationToken);
        if (textPlainValue == null)
        {
          attr.Value = null;
        }
        else
        {
          attr.DisplayValue = value ?? string.Empty;
          attr.Value = new TextValue() { Value = textPlainValue.TextPlainValue };
          attr.DisplayValue = attr.Value?.ToString() ?? string.Empty;
        }
        break;
      case ComplexValueType.WMFImage:
      case ComplexValueType.BMPImage:
      case ComplexValueType.EMFImage:
      case ComplexValueType.GIFImage:
      case ComplexValueType.ICOImage:
      case ComplexValueType.JPEGImage:
      case ComplexValueType.PNGImage:
      case ComplexValueType.TIFFImage:
      case ComplexValueType.MetafileImage:
      case ComplexValueType.PdfDocument:
      case ComplexValueType.PictureAttribute:
      case ComplexValueType.Binary:
      case ComplexValueType.Stream:
        var attributeName =  _Owner.Repository.Model.AttributesTypes.GetById(attr.AttributeTypeId)?.Name ?? string.Empty;
        // When no blob comes back, Value is cleared and DisplayValue keeps the placeholder text.
        var blobValue = (await _Owner.Repository.LoodsmanClient.ObjectInfo.GetAttrBlobValueByIdAsync(_Owner.Id, attributeName, 0, cancellationToken))?.FirstOrDefault();
        if (blobValue == null)
        {
          attr.Value = null;
          break;
        }

        try
        {
          // Other image and document types are base64 text whose UTF-8 content is itself base64,
          // so they are decoded twice. PictureAttribute and Binary data are decoded once; arr is then unused,
          // but it still has to be valid base64.
          var arr = Convert.FromBase64String(blobValue.Data);
          // Stream data is also decoded only once, like PictureAttribute and Binary.
          var arr2 = Convert.FromBase64String(attr.ValueType is ComplexValueType.PictureAttribute or ComplexValueType.Binary or ComplexValueType.Stream
                                                ? blobValue.Data
                                                : System.Text.Encoding.UTF8.GetString(arr));
          attr.Value = Welletec.ComplexValues.ComplexValueFactory.CreateFromByteArray(attr.ValueType, arr2);
        }
        catch
        {
          // Any decoding or conversion failure leaves Value null; break skips the DisplayValue
          // update, so the placeholder text stays.
          attr.Value = null!;
          break;
        }

        attr.DisplayValue = attr.Value?.ToString() ?? string.Empty;
        break;
    }
  }
  
  /// <summary>
  /// The explicit interface members forward to the class methods; awaiting them converts the
  /// concrete result to the interface type. GetByNames and FillExternalData are reachable from
  /// outside only through these.
  /// </summary>
  async Task<ITechObjectAttribute> ITechObjectAttributesSource.GetByName(string name, CancellationToken cancellationToken)
  {
    return await GetByName(name, cancellationToken);
  }

  async Task<ITechObjectAttribute> ITechObjectAttributesSource.GetByType(ITechAttributeType type, CancellationToken cancellationToken)
  {
    return await GetByType(type, cancellationToken);
  }

  async Task<IReadOnlyList<ITechObjectAttribute>> ITechObjectAttributesSource.GetAll(CancellationToken cancellationToken)
  {
    return await GetAll(cancellationToken);
  }

  async Task<IReadOnlyList<ITechObjectAttribute>> ITechObjectAttributesSource.GetByNames(ICollection<string> attributeNames, CancellationToken cancellationToken)
  {
    return await GetByNames(attributeNames, cancellationToken);
  }

  async Task<IReadOnlyList<TechObjectAttributeFillExternalDataResultDto>> ITechObjectAttributesSource.FillExternalData(ICollection<string> attributeNames, string location, CancellationToken cancellationToken)
  {
    return await FillExternalData(attributeNames, location, cancellationToken);
  }

  async Task<ITechObjectAttribute> ITechObjectAttributesSource.GetById(int id, CancellationToken cancellationToken)
  {
    return await GetById(id, cancellationToken);
  }
}
