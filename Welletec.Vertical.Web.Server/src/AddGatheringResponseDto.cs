namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Результат группировки объекта
/// </summary>
public class AddGatheringResponseDto
{
    /// <summary>
    ///     Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Идентификатор объекта связи
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    ///     Идентификатор созданного входа
    /// </summary>
    [JsonPropertyName("entryId")]
    public int? EntryId { get; set; }
}
