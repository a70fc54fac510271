// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text;
using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// A multi-line text value; an empty text counts as empty.
/// </summary>
public class TextValue : ComplexValue
{
    public string Value { get; set; }

    public override bool IsEmpty => string.IsNullOrEmpty(Value);

    public override void Clear() => Value = null;

    public override byte[] ToByteArray() => Encoding.UTF8.GetBytes(Value ?? string.Empty);

    public override string ToString() => Value ?? string.Empty;

    internal override void Load(byte[] data) => Value = Encoding.UTF8.GetString(data);

    internal override void Load(JsonNode node) => Value = JsonText.Read(node);

    internal override JsonNode ToJson() => JsonValue.Create(Value);
}
