using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Запись хранилища шаблонов отчетов
/// </summary>
public class TechReportTemplatesRepositoryEntryDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает ключ
    /// </summary>
    [JsonPropertyName("key")]
    public Guid Key { get; set; }

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак применимости
    /// </summary>
    [JsonPropertyName("isApplicable")]
    public bool IsApplicable { get; set; }

    /// <summary>
    /// Получает или задает признак операционного шаблона
    /// </summary>
    [JsonPropertyName("isOperational")]
    public bool IsOperational { get; set; }

    /// <summary>
    /// Получает или задает код
    /// </summary>
    [JsonPropertyName("code")]
    public string Code { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает заголовок
    /// </summary>
    [JsonPropertyName("caption")]
    public string Caption { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает форму
    /// </summary>
    [JsonPropertyName("form")]
    public string Form { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает стандарт
    /// </summary>
    [JsonPropertyName("standard")]
    public string Standard { get; set; } = string.Empty;
}
