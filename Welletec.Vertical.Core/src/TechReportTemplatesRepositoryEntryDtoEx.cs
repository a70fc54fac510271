using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Запись хранилища шаблонов отчетов с именем файла
/// </summary>
public class TechReportTemplatesRepositoryEntryDtoEx : TechReportTemplatesRepositoryEntryDto
{
    /// <summary>
    /// Получает или задает имя файла
    /// </summary>
    [JsonPropertyName("fileName")]
    public string FileName { get; set; } = string.Empty;
}
