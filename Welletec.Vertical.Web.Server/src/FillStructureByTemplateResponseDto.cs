namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Ответ на запрос создания связей в рамках заполнения структуры из шаблона 3 уровня
/// </summary>
public class FillStructureByTemplateResponseDto
{
    /// <summary>
    ///     Список созданных связей
    /// </summary>
    [JsonPropertyName("links")]
    public List<TechObjectsLinkDto> Links { get; set; } = new();

    /// <summary>
    ///     Список описаний созданных связей
    /// </summary>
    /// <remarks>
    ///     Совпадает по порядку с links
    /// </remarks>
    [JsonPropertyName("descriptions")]
    public List<string> Descriptions { get; set; } = new();
}
