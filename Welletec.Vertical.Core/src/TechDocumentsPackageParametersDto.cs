using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Параметры пакета технических документов
/// </summary>
public class TechDocumentsPackageParametersDto
{
    /// <summary>
    /// Получает или задает признак формирования комплекта
    /// </summary>
    [JsonPropertyName("generatePackage")]
    public bool GeneratePackage { get; set; }

    /// <summary>
    /// Получает или задает признак объединения операционных документов
    /// </summary>
    [JsonPropertyName("combineOperationalDocuments")]
    public bool CombineOperationalDocuments { get; set; }

    /// <summary>
    /// Получает или задает признак сквозной нумерации
    /// </summary>
    [JsonPropertyName("useEndToEndNumbering")]
    public bool UseEndToEndNumbering { get; set; }

    /// <summary>
    /// Получает или задает начальный номер сквозной нумерации
    /// </summary>
    [JsonPropertyName("endToEndNumberingStart")]
    public int EndToEndNumberingStart { get; set; }

    /// <summary>
    /// Получает или задает признак заполнения блоков изменений
    /// </summary>
    [JsonPropertyName("fillChangesBlocks")]
    public bool FillChangesBlocks { get; set; }

    /// <summary>
    /// Получает или задает признак создания сквозного документа
    /// </summary>
    [JsonPropertyName("createEndToEndDocument")]
    public bool CreateEndToEndDocument { get; set; }

    /// <summary>
    /// Получает или задает признак перенумерации сквозного документа
    /// </summary>
    [JsonPropertyName("renumberEndToEndDocument")]
    public bool RenumberEndToEndDocument { get; set; }

    /// <summary>
    /// Получает или задает шаблоны
    /// </summary>
    [JsonPropertyName("templates")]
    public List<TechReportTemplateLinkDto> Templates { get; set; } = new();

    /// <summary>
    /// Получает или задает признак включения содержимого базовых операций
    /// </summary>
    [JsonPropertyName("includeBaseOperationsContent")]
    public bool IncludeBaseOperationsContent { get; set; }

    /// <summary>
    /// Получает или задает обозначения документов
    /// </summary>
    [JsonPropertyName("designations")]
    public List<TechDocumentDesignationDto> Designations { get; set; } = new();
}
