using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Row of the information about the current database, mode 2
/// </summary>
public class GetInfoAboutCurrentBaseInfoMode2OutputDto
{
    /// <summary>
    /// Item id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Item name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
