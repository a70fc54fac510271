using System.Text.Json.Serialization;

namespace Welletec.Vertical.Reports.Builder;

/// <summary>
/// Оглавление результатов построения отчетов
/// </summary>
public class TechReportBuilderResultsDto
{
    /// <summary>
    /// Получает или задает признак комплекта
    /// </summary>
    [JsonPropertyName("isComplect")]
    public bool IsComplect { get; set; }

    /// <summary>
    /// Получает или задает код предприятия
    /// </summary>
    [JsonPropertyName("enterpriseCode")]
    public string EnterpriseCode { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает документы
    /// </summary>
    [JsonPropertyName("documents")]
    public List<TechReportDocumentDto> Documents { get; set; } = new();
}
