using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Шаг пути от объекта-контекста до версии
/// </summary>
public class FindPathOutputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    [JsonPropertyName("linkType")]
    public string LinkType { get; set; } = string.Empty;

    [JsonPropertyName("level")]
    public int Level { get; set; }
}
