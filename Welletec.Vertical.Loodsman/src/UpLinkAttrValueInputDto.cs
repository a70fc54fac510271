/*
 * JSON request body that sets, or with DeleteAttr deletes, one attribute value on the link given
 * by LinkId; UpLinkAttrValueForBoInputDto adds the binding fields.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Sets or deletes an attribute value of a link.
/// </summary>
public class UpLinkAttrValueInputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    [JsonPropertyName("attrValue")]
    public string AttrValue { get; set; } = string.Empty;

    /// <summary>
    /// The JSON key here is unitId, while UpAttrValueByIdInputDto names its unit field idUnit.
    /// </summary>
    [JsonPropertyName("unitId")]
    public string UnitId { get; set; } = string.Empty;

    [JsonPropertyName("deleteAttr")]
    public bool DeleteAttr { get; set; }
}
