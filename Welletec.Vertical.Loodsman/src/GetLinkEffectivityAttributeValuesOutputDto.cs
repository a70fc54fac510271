using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Attribute value of a link effectivity
/// </summary>
public class GetLinkEffectivityAttributeValuesOutputDto
{
    /// <summary>
    /// Effectivity id
    /// </summary>
    [JsonPropertyName("effId")]
    public int EffId { get; set; }

    /// <summary>
    /// Attribute id
    /// </summary>
    [JsonPropertyName("attrId")]
    public int AttrId { get; set; }

    /// <summary>
    /// Attribute name
    /// </summary>
    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    /// <summary>
    /// Value
    /// </summary>
    [JsonPropertyName("attrValue")]
    public string AttrValue { get; set; } = string.Empty;
}
