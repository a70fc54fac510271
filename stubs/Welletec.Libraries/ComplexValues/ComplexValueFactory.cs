// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// Creates values by value type. The stand-in has no own class for the structured, image and
/// document types: they are kept as <see cref="BinaryValue"/>; the string-like types are kept as
/// <see cref="StringValue"/>.
/// </summary>
public static class ComplexValueFactory
{
    /// <summary>
    /// Creates an empty value of the class that holds <paramref name="type"/>.
    /// </summary>
    public static ComplexValue CreateByType(ComplexValueType type) => type switch
    {
        ComplexValueType.Integer => new IntegerValue(),
        ComplexValueType.Double => new DoubleValue(),
        ComplexValueType.Boolean => new BooleanValue(),
        ComplexValueType.Text or ComplexValueType.TextValue => new TextValue(),
        ComplexValueType.File => new FileValue(),
        ComplexValueType.Null or ComplexValueType.String or ComplexValueType.StringLarge or ComplexValueType.Vocabulary
            or ComplexValueType.UserSelect or ComplexValueType.DateTime or ComplexValueType.DateTimePeriod
            or ComplexValueType.Long or ComplexValueType.Guid or ComplexValueType.Link => new StringValue(),
        _ => new BinaryValue(),
    };

    /// <summary>
    /// Creates a value of <paramref name="type"/> from its byte form (see <see cref="ComplexValue.ToByteArray"/>).
    /// </summary>
    public static ComplexValue CreateFromByteArray(ComplexValueType type, byte[] data)
    {
        var value = CreateByType(type);
        value.Load(data);
        return value;
    }

    /// <summary>
    /// Creates a value of <paramref name="type"/> from JSON text in the form that
    /// <see cref="ComplexValueConverter.ToDto"/> gives.
    /// </summary>
    public static ComplexValue CreateFromJson(ComplexValueType type, string json)
    {
        var value = CreateByType(type);
        value.Load(JsonNode.Parse(json));
        return value;
    }

    /// <summary>
    /// Returns an independent copy of <paramref name="value"/> (null for null).
    /// </summary>
    public static ComplexValue CreateCopy(ComplexValue value) => value?.Copy();
}
