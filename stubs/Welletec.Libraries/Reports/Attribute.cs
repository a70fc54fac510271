// Stand-in for the maker's outside report engine (namespace Welletec.Reports): named, typed
// attributes of documents, pages and templates.

using System.Collections;
using System.Globalization;

namespace Welletec.Reports;

/// <summary>
/// The type of an attribute's value.
/// </summary>
public enum AttributeValueType
{
    None = 0,
    Bool = 1,
    Integer = 2,
    Double = 3,
    String = 4
}

public static class AttributeValueTypeExtensions
{
    /// <summary>
    /// Tells whether values of the type are plain yes/no, number or text values.
    /// </summary>
    public static bool IsPrimitiveType(this AttributeValueType valueType) => valueType is
        AttributeValueType.Bool or AttributeValueType.Integer or AttributeValueType.Double or AttributeValueType.String;
}

/// <summary>
/// A named attribute; its value is a bool, int, double or string as <see cref="ValueType"/> says.
/// Template attributes also carry a display name, limits and a list of allowed values.
/// </summary>
public class Attribute
{
    public Attribute(string name, AttributeValueType valueType)
    {
        Name = name;
        ValueType = valueType;
    }

    public string Name { get; }

    public AttributeValueType ValueType { get; }

    public object Value { get; set; }

    public string DisplayName { get; set; } = string.Empty;

    public string MinValue { get; set; } = string.Empty;

    public string MaxValue { get; set; } = string.Empty;

    public List<string> AllowableValues { get; set; } = [];

    /// <summary>
    /// Sets the value from its invariant text form; an empty text clears a non-string value.
    /// </summary>
    public void ParseValue(string text)
    {
        if (ValueType == AttributeValueType.String)
        {
            Value = text;
            return;
        }
        if (string.IsNullOrEmpty(text))
        {
            Value = null;
            return;
        }
        Value = ValueType switch
        {
            AttributeValueType.Bool => text == "1" || bool.Parse(text),
            AttributeValueType.Integer => int.Parse(text, CultureInfo.InvariantCulture),
            AttributeValueType.Double => double.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture),
            _ => text
        };
    }

    internal string FormatValue(IFormatProvider provider) => Convert.ToString(Value, provider) ?? string.Empty;

    internal Attribute Copy()
    {
        var copy = (Attribute)MemberwiseClone();
        copy.AllowableValues = [.. AllowableValues];
        return copy;
    }

    internal static Attribute Create(string name, AttributeValueType valueType) =>
        valueType == AttributeValueType.Bool ? new BooleanAttribute(name) : new Attribute(name, valueType);
}

/// <summary>
/// An attribute holding a yes/no value.
/// </summary>
public class BooleanAttribute : Attribute
{
    public BooleanAttribute(string name) : base(name, AttributeValueType.Bool)
    {
    }
}

/// <summary>
/// Attributes by name; a name that is not there gives null. Adding a name again replaces it.
/// </summary>
public class AttributeCollection : IEnumerable<Attribute>
{
    private readonly List<Attribute> _Items = [];

    public Attribute this[string name] => _Items.FirstOrDefault(item => item.Name == name);

    public Attribute Add(string name, AttributeValueType valueType)
    {
        var attribute = Attribute.Create(name, valueType);
        Add(attribute);
        return attribute;
    }

    internal void Add(Attribute attribute)
    {
        _Items.RemoveAll(item => item.Name == attribute.Name);
        _Items.Add(attribute);
    }

    internal void SetString(string name, string value) => Add(name, AttributeValueType.String).Value = value;

    public IEnumerator<Attribute> GetEnumerator() => _Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
