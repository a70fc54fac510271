using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Attribute of an effectivity type
/// </summary>
public class GetEffTypeAttributesOutputDto
{
    /// <summary>
    /// Effectivity type id
    /// </summary>
    [JsonPropertyName("effTypeId")]
    public int EffTypeId { get; set; }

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
}
