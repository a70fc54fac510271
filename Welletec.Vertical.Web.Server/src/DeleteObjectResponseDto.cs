namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Результат удаления объекта
/// </summary>
public class DeleteObjectResponseDto
{
    /// <summary>
    ///     Объект
    /// </summary>
    [JsonPropertyName("object")]
    public TechObjectDto? Object { get; set; }

    /// <summary>
    ///     Объект удален
    /// </summary>
    [JsonPropertyName("wasDelete")]
    public bool WasDelete { get; set; }

    /// <summary>
    ///     Сообщения об ошибках
    /// </summary>
    [JsonPropertyName("errorsMessages")]
    public List<string> ErrorsMessages { get; set; } = new();
}
