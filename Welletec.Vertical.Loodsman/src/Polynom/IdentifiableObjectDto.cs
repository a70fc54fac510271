using System.Text.Json.Serialization;

namespace Welletec.Vertical.Polynom;

/// <summary>
/// Reference-data object identified by its type and its id within that type.
/// </summary>
public class IdentifiableObjectDto
{
    [JsonPropertyName("objectId")]
    public long ObjectId { get; set; }

    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }
}
