// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Buffers.Binary;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// A real-number value, empty until <see cref="Value"/> is set.
/// </summary>
public class DoubleValue : ComplexValue
{
    private double? _Value;

    /// <summary>
    /// Gets or sets the number (0 while the value is empty).
    /// </summary>
    public double Value
    {
        get => _Value ?? 0.0;
        set => _Value = value;
    }

    /// <summary>
    /// Gets or sets the identifier of the measurement unit the number is given in.
    /// </summary>
    public string MeasurementUnitId { get; set; }

    public override bool IsEmpty => !_Value.HasValue;

    public override void Clear() => _Value = null;

    public override byte[] ToByteArray()
    {
        if (!_Value.HasValue)
        {
            return [];
        }

        var data = new byte[8];
        BinaryPrimitives.WriteDoubleLittleEndian(data, _Value.Value);
        return data;
    }

    public override string ToString() => _Value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    internal override void Load(byte[] data) =>
        _Value = data.Length == 0 ? null : BinaryPrimitives.ReadDoubleLittleEndian(data);

    /// <summary>
    /// Reads a number, or a number in a unit: {"value": n, "measurementUnitId": "unit id"}.
    /// </summary>
    internal override void Load(JsonNode node)
    {
        MeasurementUnitId = (node as JsonObject)?["measurementUnitId"]?.GetValue<string>();
        node = node is JsonObject inUnit ? inUnit["value"] : node;
        _Value = node is null ? null : JsonText.ReadNumber<double>(node);
    }

    internal override JsonNode ToJson() => !_Value.HasValue ? null
        : string.IsNullOrEmpty(MeasurementUnitId) ? JsonValue.Create(_Value.Value)
        : new JsonObject { ["value"] = _Value.Value, ["measurementUnitId"] = MeasurementUnitId };
}
