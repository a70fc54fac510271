using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Fills the named link attributes from an external object at the location.
/// </summary>
public class SetIndependentLinkAttributesInputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;

    [JsonPropertyName("attributeNames")]
    public List<string> AttributeNames { get; set; } = new();
}
