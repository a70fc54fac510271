// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Buffers.Binary;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// An integer value, empty until <see cref="Value"/> is set.
/// </summary>
public class IntegerValue : ComplexValue
{
    private int? _Value;

    /// <summary>
    /// Gets or sets the number (0 while the value is empty).
    /// </summary>
    public int Value
    {
        get => _Value ?? 0;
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

        var data = new byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(data, _Value.Value);
        return data;
    }

    public override string ToString() => _Value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    internal override void Load(byte[] data) =>
        _Value = data.Length == 0 ? null : BinaryPrimitives.ReadInt32LittleEndian(data);

    internal override void Load(JsonNode node) => _Value = node is null ? null : JsonText.ReadNumber<int>(node);

    internal override JsonNode ToJson() => _Value.HasValue ? JsonValue.Create(_Value.Value) : null;
}
