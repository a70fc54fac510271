// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text.Json;
using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// A yes/no value, empty until <see cref="Value"/> is set. Text form: "True" / "False".
/// </summary>
public class BooleanValue : ComplexValue
{
    private bool? _Value;

    public bool Value
    {
        get => _Value ?? false;
        set => _Value = value;
    }

    public override bool IsEmpty => !_Value.HasValue;

    public override void Clear() => _Value = null;

    public override byte[] ToByteArray() => _Value.HasValue ? [(byte)(_Value.Value ? 1 : 0)] : [];

    public override string ToString() => _Value?.ToString() ?? string.Empty;

    internal override void Load(byte[] data) => _Value = data.Length == 0 ? null : data[0] != 0;

    internal override void Load(JsonNode node) => _Value = node switch
    {
        null => null,
        JsonValue value when value.GetValueKind() == JsonValueKind.String => bool.Parse(value.GetValue<string>()),
        _ => node.GetValue<bool>(),
    };

    internal override JsonNode ToJson() => _Value.HasValue ? JsonValue.Create(_Value.Value) : null;
}
