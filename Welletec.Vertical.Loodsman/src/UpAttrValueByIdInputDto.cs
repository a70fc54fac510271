using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Sets or deletes an attribute value of an object version.
/// </summary>
public class UpAttrValueByIdInputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    [JsonPropertyName("attrName")]
    public string AttrName { get; set; } = string.Empty;

    [JsonPropertyName("attrValue")]
    public string AttrValue { get; set; } = string.Empty;

    [JsonPropertyName("idUnit")]
    public string IdUnit { get; set; } = string.Empty;

    [JsonPropertyName("delete")]
    public bool Delete { get; set; }
}
