using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Вариативные данные связи объектов
/// </summary>
public class TechObjectsLinkVariativeDataDto
{
    /// <summary>
    /// Получает или задает идентификатор исходной связи
    /// </summary>
    [JsonPropertyName("originalLinkId")]
    public int OriginalLinkId { get; set; }
}
