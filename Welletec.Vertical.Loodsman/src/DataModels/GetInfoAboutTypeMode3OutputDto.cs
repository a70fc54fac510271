using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// State of the type (information about the type, mode 3)
/// </summary>
public class GetInfoAboutTypeMode3OutputDto
{
    /// <summary>
    /// State id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// State name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// 1 for the state new objects of the type start in
    /// </summary>
    [JsonPropertyName("isDefault")]
    public int IsDefault { get; set; }
}
