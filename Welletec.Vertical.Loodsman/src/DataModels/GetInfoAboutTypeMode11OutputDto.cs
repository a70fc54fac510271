using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Link type allowed for the type (information about the type, mode 11)
/// </summary>
public class GetInfoAboutTypeMode11OutputDto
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
    /// Direction: 1 down (the type is the parent), -1 up, 0 both
    /// </summary>
    [JsonPropertyName("direction")]
    public int Direction { get; set; }
}
