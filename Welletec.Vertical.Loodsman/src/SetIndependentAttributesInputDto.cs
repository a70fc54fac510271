using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Fills the named object attributes from an external object at the location.
/// </summary>
public class SetIndependentAttributesInputDto
{
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;

    [JsonPropertyName("attributeNames")]
    public List<string> AttributeNames { get; set; } = new();
}
