namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Сообщение проверки объекта
/// </summary>
public class TechVerificationMessageDto
{
    /// <summary>
    ///     Вид сообщения
    /// </summary>
    [JsonPropertyName("type")]
    public TechVerificationMessageType Type { get; set; }

    /// <summary>
    ///     Текст
    /// </summary>
    [JsonPropertyName("text")]
    public string Text { get; set; } = string.Empty;

    /// <summary>
    ///     Описание
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;
}
