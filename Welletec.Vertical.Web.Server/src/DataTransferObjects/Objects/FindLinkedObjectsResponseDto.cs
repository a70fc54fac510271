namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Объекты, связанные с объектом
/// </summary>
public class FindLinkedObjectsResponseDto
{
    /// <summary>
    ///     Идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    ///     Связанные объекты
    /// </summary>
    [JsonPropertyName("linkedObjectInfo")]
    public List<LinkedObjectDto> LinkedObjectInfo { get; set; } = new();
}
