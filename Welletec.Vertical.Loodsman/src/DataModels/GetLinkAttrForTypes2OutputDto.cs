using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Attribute of a link between two types
/// </summary>
public class GetLinkAttrForTypes2OutputDto
{
    /// <summary>
    /// Attribute id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Attribute name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// 1 when the value is copied to a new version
    /// </summary>
    [JsonPropertyName("onCreateVersion")]
    public int OnCreateVersion { get; set; }

    /// <summary>
    /// 1 when the value is copied to a copy
    /// </summary>
    [JsonPropertyName("onCreateCopy")]
    public int OnCreateCopy { get; set; }
}
