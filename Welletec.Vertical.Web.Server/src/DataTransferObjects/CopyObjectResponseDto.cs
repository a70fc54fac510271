namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Результат копирования объекта
/// </summary>
public class CopyObjectResponseDto
{
    /// <summary>
    ///     Созданная связь
    /// </summary>
    [JsonPropertyName("link")]
    public TechObjectsLinkDto? Link { get; set; }

    /// <summary>
    ///     Идентификатор копии
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    ///     Сообщения
    /// </summary>
    [JsonPropertyName("errorsMessages")]
    public List<string> ErrorsMessages { get; set; } = new();
}
