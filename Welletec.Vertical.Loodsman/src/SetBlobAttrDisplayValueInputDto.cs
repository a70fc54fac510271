using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Display text of a large object attribute value.
/// </summary>
public class SetBlobAttrDisplayValueInputDto
{
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    [JsonPropertyName("attrDisplayName")]
    public string AttrDisplayName { get; set; } = string.Empty;
}
