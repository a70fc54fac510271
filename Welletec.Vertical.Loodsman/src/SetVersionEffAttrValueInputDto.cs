using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// New value of an attribute of a version effectivity
/// </summary>
public class SetVersionEffAttrValueInputDto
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
    /// Value
    /// </summary>
    [JsonPropertyName("attrValue")]
    public string AttrValue { get; set; } = string.Empty;
}
