using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Параметр динамического режима
/// </summary>
public class TechDataDynamicModeParameterDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает тип
    /// </summary>
    [JsonPropertyName("type")]
    public int Type { get; set; }

    /// <summary>
    /// Получает или задает значение
    /// </summary>
    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;
}
