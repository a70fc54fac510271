using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Параметр правила динамического режима
/// </summary>
public class TechDataDynamicModeRuleParameterDto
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
    public TechDataDynamicModeRuleParameterType Type { get; set; }

    /// <summary>
    /// Получает или задает значение по умолчанию
    /// </summary>
    [JsonPropertyName("defaultValue")]
    public string DefaultValue { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак наличия значения
    /// </summary>
    [JsonPropertyName("isHaveValue")]
    public bool IsHaveValue { get; set; }

    /// <summary>
    /// Получает или задает признак допустимости любого значения
    /// </summary>
    [JsonPropertyName("isAnyValue")]
    public bool IsAnyValue { get; set; }
}
