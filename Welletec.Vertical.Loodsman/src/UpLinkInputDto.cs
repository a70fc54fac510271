using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Creates, changes or (with DelLink) deletes a link. A new link is named by its ends and type,
/// an existing one by LinkId.
/// </summary>
public class UpLinkInputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("parentType")]
    public string ParentType { get; set; } = string.Empty;

    [JsonPropertyName("parentProduct")]
    public string ParentProduct { get; set; } = string.Empty;

    [JsonPropertyName("parentVersion")]
    public string ParentVersion { get; set; } = string.Empty;

    [JsonPropertyName("childType")]
    public string ChildType { get; set; } = string.Empty;

    [JsonPropertyName("childProduct")]
    public string ChildProduct { get; set; } = string.Empty;

    [JsonPropertyName("childVersion")]
    public string ChildVersion { get; set; } = string.Empty;

    [JsonPropertyName("linkType")]
    public string LinkType { get; set; } = string.Empty;

    [JsonPropertyName("minQuantity")]
    public double MinQuantity { get; set; }

    [JsonPropertyName("maxQuantity")]
    public double MaxQuantity { get; set; }

    [JsonPropertyName("delLink")]
    public bool DelLink { get; set; }
}
