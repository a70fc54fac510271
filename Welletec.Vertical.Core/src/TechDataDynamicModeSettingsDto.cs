using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Настройки динамического режима
/// </summary>
public class TechDataDynamicModeSettingsDto
{
    /// <summary>
    /// Получает или задает идентификатор правила
    /// </summary>
    [JsonPropertyName("ruleId")]
    public int RuleId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор конечного изделия
    /// </summary>
    [JsonPropertyName("finalProductId")]
    public int FinalProductId { get; set; }

    /// <summary>
    /// Получает или задает параметры
    /// </summary>
    [JsonPropertyName("parameters")]
    public List<TechDataDynamicModeParameterDto> Parameters { get; set; } = new();
}
