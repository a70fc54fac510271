namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Запрос объектов, связанных со всеми заданными объектами
/// </summary>
public class FindLinkedSameObjectsRequestDto
{
    /// <summary>
    ///     Идентификаторы объектов
    /// </summary>
    [JsonPropertyName("objectsIds")]
    public List<int> ObjectsIds { get; set; } = new();

    /// <summary>
    ///     Имя типа связи
    /// </summary>
    [JsonPropertyName("linkType")]
    public string LinkType { get; set; } = string.Empty;

    /// <summary>
    ///     Имя типа связанных объектов (пусто - любой)
    /// </summary>
    [JsonPropertyName("linkedObjectType")]
    public string LinkedObjectType { get; set; } = string.Empty;

    /// <summary>
    ///     Искать родителей, а не дочерние объекты
    /// </summary>
    [JsonPropertyName("reverseDirection")]
    public bool ReverseDirection { get; set; }
}
