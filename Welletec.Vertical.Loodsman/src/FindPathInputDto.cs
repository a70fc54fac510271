using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Параметры поиска пути от объекта-контекста до версии
/// </summary>
public class FindPathInputDto
{
    [JsonPropertyName("context")]
    public string Context { get; set; } = string.Empty;

    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }
}
