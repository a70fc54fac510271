namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос связей объекта с другими объектами
/// </summary>
public class GetLinkedObjectsRequestDto
{
    /// <summary>
    ///     Имена типов связи
    /// </summary>
    [JsonPropertyName("linksTypes")]
    public List<string> LinksTypes { get; set; } = new();

    /// <summary>
    ///     Имена типов связанных объектов (пусто - любые)
    /// </summary>
    [JsonPropertyName("objectsTypes")]
    public List<string> ObjectsTypes { get; set; } = new();

    /// <summary>
    ///     Имена состояний (пусто - любые)
    /// </summary>
    [JsonPropertyName("objectsStates")]
    public List<string> ObjectsStates { get; set; } = new();

    /// <summary>
    ///     Искать родителей, а не дочерние объекты
    /// </summary>
    [JsonPropertyName("reverseDirection")]
    public bool ReverseDirection { get; set; }
}
