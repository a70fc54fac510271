using System.Text.Json.Serialization;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder;

/// <summary>
/// Контекст построения отчета
/// </summary>
public class ReportBuilderContextDto
{
    /// <summary>
    /// Получает или задает идентификатор комплекта документов
    /// </summary>
    [JsonPropertyName("documentsPackageId")]
    public int? DocumentsPackageId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectId")]
    public int? MainObjectId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор технологии
    /// </summary>
    [JsonPropertyName("technologyId")]
    public int TechnologyId { get; set; }

    /// <summary>
    /// Получает или задает параметры комплекта документов
    /// </summary>
    [JsonPropertyName("parameters")]
    public TechDocumentsPackageParametersDto Parameters { get; set; } = new();
}
