using System.Text.Json.Serialization;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder;

/// <summary>
/// Контекст построения отчета с именами объектов и настройками динамического режима
/// </summary>
public class ReportBuilderContextExDto : ReportBuilderContextDto
{
    /// <summary>
    /// Получает или задает имя комплекта документов
    /// </summary>
    [JsonPropertyName("documentsPackageName")]
    public string? DocumentsPackageName { get; set; }

    /// <summary>
    /// Получает или задает имя технологии
    /// </summary>
    [JsonPropertyName("technologyName")]
    public string? TechnologyName { get; set; }

    /// <summary>
    /// Получает или задает настройки динамического режима
    /// </summary>
    [JsonPropertyName("dynamicModeSettings")]
    public TechDataDynamicModeSettingsDto DynamicModeSettings { get; set; } = new();
}
