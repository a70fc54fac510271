using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Ссылка на шаблон отчета
/// </summary>
public class TechReportTemplateLinkDto
{
    /// <summary>
    /// Получает или задает ключ шаблона
    /// </summary>
    [JsonPropertyName("key")]
    public Guid Key { get; set; }

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак перекомпоновки
    /// </summary>
    [JsonPropertyName("reshuffle")]
    public bool Reshuffle { get; set; }

    /// <summary>
    /// Получает или задает значения атрибутов шаблона
    /// </summary>
    [JsonPropertyName("attributes")]
    public List<TechReportTemplateAttributeValueDto> Attributes { get; set; } = new();

    /// <summary>
    /// Получает или задает исключенные операции
    /// </summary>
    [JsonPropertyName("excludedOperations")]
    public List<int> ExcludedOperations { get; set; } = new();

    /// <summary>
    /// Получает или задает признак переиздания
    /// </summary>
    [JsonPropertyName("isReissued")]
    public bool IsReissued { get; set; }

    /// <summary>
    /// Получает или задает переиздаваемые операции
    /// </summary>
    [JsonPropertyName("reissueOperations")]
    public List<int> ReissueOperations { get; set; } = new();
}
