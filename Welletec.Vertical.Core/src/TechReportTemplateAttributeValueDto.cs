using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Значение атрибута шаблона отчета
/// </summary>
public class TechReportTemplateAttributeValueDto
{
    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает значение
    /// </summary>
    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;
}
