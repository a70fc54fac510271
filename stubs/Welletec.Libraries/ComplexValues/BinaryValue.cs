// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// Binary data (files, images and the structured values the stand-in keeps as bytes). JSON form:
/// Base64 text.
/// </summary>
public class BinaryValue : ComplexValue
{
    /// <summary>
    /// Gets or sets the data (an empty array while the value is empty).
    /// </summary>
    public byte[] Value { get; set; } = [];

    public override bool IsEmpty => Value == null || Value.Length == 0;

    public override void Clear() => Value = [];

    public override byte[] ToByteArray() => (byte[])(Value ?? []).Clone();

    public override string ToString() => IsEmpty ? string.Empty : $"{Value.Length} B";

    internal override void Load(byte[] data) => Value = (byte[])data.Clone();

    internal override void Load(JsonNode node) =>
        Value = node is null ? [] : Convert.FromBase64String(node.GetValue<string>());

    internal override JsonNode ToJson() => IsEmpty ? null : JsonValue.Create(Convert.ToBase64String(Value));

    internal override ComplexValue Copy() => new BinaryValue { Value = ToByteArray() };
}
