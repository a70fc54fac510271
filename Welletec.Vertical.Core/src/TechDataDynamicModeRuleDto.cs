using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Правило динамического режима
/// </summary>
public class TechDataDynamicModeRuleDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
