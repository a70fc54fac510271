namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Копируемый объект
/// </summary>
public class CopyObjectItemDto
{
    /// <summary>
    ///     Идентификатор связи с объектом
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }
}
