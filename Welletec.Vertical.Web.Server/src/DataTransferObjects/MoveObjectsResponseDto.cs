namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Результат перемещения объекта
/// </summary>
public class MoveObjectsResponseDto
{
    /// <summary>
    ///     Новая связь (нет при ошибке)
    /// </summary>
    [JsonPropertyName("link")]
    public TechObjectsLinkDto? Link { get; set; }

    /// <summary>
    ///     Сообщения об ошибках
    /// </summary>
    [JsonPropertyName("errorsMessages")]
    public List<string> ErrorsMessages { get; set; } = new();
}
