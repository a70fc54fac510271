using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Display text of a large link attribute value.
/// </summary>
public class SetLinkBlobAttrDisplayValueInputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    [JsonPropertyName("attrDisplayName")]
    public string AttrDisplayName { get; set; } = string.Empty;
}
