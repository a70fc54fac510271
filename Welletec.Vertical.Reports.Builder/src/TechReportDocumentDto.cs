using System.Text.Json.Serialization;

namespace Welletec.Vertical.Reports.Builder;

/// <summary>
/// Описание построенного документа
/// </summary>
public class TechReportDocumentDto
{
    /// <summary>
    /// Получает или задает идентификатор документа
    /// </summary>
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Получает или задает имя документа
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает обозначение документа
    /// </summary>
    [JsonPropertyName("designation")]
    public string? Designation { get; set; }

    /// <summary>
    /// Получает или задает идентификатор семейства основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectFamilyId")]
    public int MainObjectFamilyId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор версии основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectVersionId")]
    public int MainObjectVersionId { get; set; }

    /// <summary>
    /// Получает или задает имя основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectName")]
    public string MainObjectName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает описание документа
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак комплекта
    /// </summary>
    [JsonPropertyName("isComplect")]
    public bool IsComplect { get; set; }

    /// <summary>
    /// Получает или задает ключ шаблона
    /// </summary>
    [JsonPropertyName("templateKey")]
    public Guid TemplateKey { get; set; }

    /// <summary>
    /// Получает или задает имя шаблона
    /// </summary>
    [JsonPropertyName("templateName")]
    public string TemplateName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает тип шаблона
    /// </summary>
    [JsonPropertyName("templateType")]
    public string TemplateType { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает код шаблона
    /// </summary>
    [JsonPropertyName("templateCode")]
    public string TemplateCode { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает заголовок шаблона
    /// </summary>
    [JsonPropertyName("templateCaption")]
    public string TemplateCaption { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак операционного документа
    /// </summary>
    [JsonPropertyName("isOperational")]
    public bool isOperational { get; set; }

    /// <summary>
    /// Получает или задает хэш документа
    /// </summary>
    [JsonPropertyName("hash")]
    public byte[] Hash { get; set; } = [];

    /// <summary>
    /// Получает или задает имена сохраненных файлов
    /// </summary>
    [JsonPropertyName("fileNames")]
    public List<string> FileNames { get; set; } = new();

    /// <summary>
    /// Получает или задает вторичные документы
    /// </summary>
    [JsonPropertyName("secondaryDocuments")]
    public List<TechReportDocumentDto> SecondaryDocuments { get; set; } = new();

    /// <summary>
    /// Получает или задает номер последнего изменения
    /// </summary>
    [JsonPropertyName("lastChangeNumber")]
    public int LastChangeNumber { get; set; }
}
