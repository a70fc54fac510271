// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// A reference to a file kept outside the value; empty while the identifier is empty.
/// </summary>
public class FileValue : ComplexValue
{
    /// <summary>
    /// Gets or sets the identifier of the linked file.
    /// </summary>
    public Guid LinkedFileId { get; set; }

    public override bool IsEmpty => LinkedFileId == Guid.Empty;

    public override void Clear() => LinkedFileId = Guid.Empty;

    public override byte[] ToByteArray() => IsEmpty ? [] : LinkedFileId.ToByteArray();

    public override string ToString() => IsEmpty ? string.Empty : LinkedFileId.ToString();

    internal override void Load(byte[] data) => LinkedFileId = data.Length == 0 ? Guid.Empty : new Guid(data);

    internal override void Load(JsonNode node) =>
        LinkedFileId = node is null ? Guid.Empty : Guid.Parse(node.GetValue<string>());

    internal override JsonNode ToJson() => IsEmpty ? null : JsonValue.Create(LinkedFileId.ToString());
}
