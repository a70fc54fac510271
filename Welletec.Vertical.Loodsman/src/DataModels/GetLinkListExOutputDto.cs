using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Link type of the database with its direction
/// </summary>
public class GetLinkListExOutputDto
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

    /// <summary>
    /// Link direction
    /// </summary>
    [JsonPropertyName("direction")]
    public int Direction { get; set; }
}
