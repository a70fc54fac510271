namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Результат добавления объекта, привязанного к Polynom
/// </summary>
public class AddChildPolynomBindedObjectResponseDto
{
    /// <summary>
    ///     Созданная связь
    /// </summary>
    [JsonPropertyName("link")]
    public TechObjectsLinkDto? Link { get; set; }

    /// <summary>
    ///     Сообщения об ошибках
    /// </summary>
    [JsonPropertyName("errorsMessages")]
    public List<string> ErrorsMessages { get; set; } = new();
}
