using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Sets or deletes an object attribute value bound to an external object.
/// </summary>
public class UpAttrValueForBoByIdInputDto : UpAttrValueByIdInputDto
{
    [JsonPropertyName("bindingRuleId")]
    public int BindingRuleId { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;
}
