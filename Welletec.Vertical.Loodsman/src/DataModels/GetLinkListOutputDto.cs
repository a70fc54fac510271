using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Link type of the database
/// </summary>
public class GetLinkListOutputDto
{
    /// <summary>
    /// Link type id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Link type name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Name of the link read backwards
    /// </summary>
    [JsonPropertyName("inverseName")]
    public string InverseName { get; set; } = string.Empty;
}
