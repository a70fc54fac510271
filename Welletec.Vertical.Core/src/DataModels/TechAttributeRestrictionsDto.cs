using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Ограничения атрибута во время редактирования
/// </summary>
public class TechAttributeRestrictionsDto
{
    /// <summary>
    /// Получает или задает значение по умолчанию
    /// </summary>
    [JsonPropertyName("defaultValue")]
    public string DefaultValue { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает допустимые значения
    /// </summary>
    [JsonPropertyName("allowableValues")]
    public string AllowableValues { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак того, что допустимы только допустимые значения
    /// </summary>
    [JsonPropertyName("isStrong")]
    public bool IsStrong { get; set; }

    /// <summary>
    /// Получает или задает единицы измерения
    /// </summary>
    [JsonPropertyName("measurementUnits")]
    public List<string> MeasurementUnits { get; set; } = new();
}
