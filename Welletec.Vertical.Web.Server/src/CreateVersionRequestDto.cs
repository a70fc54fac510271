namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос создания версии объекта
/// </summary>
public class CreateVersionRequestDto
{
    /// <summary>
    ///     Связи пути от корня до объекта
    /// </summary>
    [JsonPropertyName("linksIds")]
    public List<int>? LinksIds { get; set; }

    /// <summary>
    ///     Связь объекта с родителем
    /// </summary>
    [JsonPropertyName("parentLinkId")]
    public int? ParentLinkId { get; set; }

    /// <summary>
    ///     Индекс увеличиваемого сегмента версии по умолчанию
    /// </summary>
    [JsonPropertyName("defaultVersionSegmentIndex")]
    public int DefaultVersionSegmentIndex { get; set; }
}
