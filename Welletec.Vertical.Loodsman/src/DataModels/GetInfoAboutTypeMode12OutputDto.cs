using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Attribute of the type (information about the type, mode 12)
/// </summary>
public class GetInfoAboutTypeMode12OutputDto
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
    /// Attribute value type
    /// </summary>
    [JsonPropertyName("attrType")]
    public int AttrType { get; set; }
}
