using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Правила динамического режима
/// </summary>
public class TechDataDynamicModeRulesDto
{
    /// <summary>
    /// Получает или задает признак использования конечного изделия
    /// </summary>
    [JsonPropertyName("useFinalProduct")]
    public bool UseFinalProduct { get; set; }

    /// <summary>
    /// Получает или задает правила
    /// </summary>
    [JsonPropertyName("rules")]
    public List<TechDataDynamicModeRuleDto> Rules { get; set; } = new();
}
