using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Sets or deletes a link attribute value bound to an external object.
/// </summary>
public class UpLinkAttrValueForBoInputDto : UpLinkAttrValueInputDto
{
    [JsonPropertyName("bindingRuleId")]
    public int BindingRuleId { get; set; }

    [JsonPropertyName("linkType")]
    public string LinkType { get; set; } = string.Empty;

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;
}
