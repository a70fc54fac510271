namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Результат создания варианта технологии
/// </summary>
public class CreateTechnologyVariantResponseDto
{
    /// <summary>
    ///     Созданный вариант
    /// </summary>
    [JsonPropertyName("object")]
    public TechObjectDto? Object { get; set; }

    /// <summary>
    ///     Сообщения об ошибках
    /// </summary>
    [JsonPropertyName("errorsMessages")]
    public List<string> ErrorsMessages { get; set; } = new();
}
