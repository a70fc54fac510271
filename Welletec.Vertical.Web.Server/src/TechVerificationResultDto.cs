namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Результат проверки объекта и его содержимого
/// </summary>
public class TechVerificationResultDto
{
    /// <summary>
    ///     Проверенный объект
    /// </summary>
    [JsonPropertyName("sourceObject")]
    public TechObjectDto SourceObject { get; set; }

    /// <summary>
    ///     Связь, за которой закреплен объект
    /// </summary>
    [JsonPropertyName("link")]
    public TechObjectsLinkDto? Link { get; set; }

    /// <summary>
    ///     Сообщения проверки объекта
    /// </summary>
    [JsonPropertyName("messages")]
    public List<TechVerificationMessageDto> Messages { get; set; } = new();

    /// <summary>
    ///     Результаты проверки дочерних объектов
    /// </summary>
    [JsonPropertyName("items")]
    public List<TechVerificationResultDto> Items { get; set; } = new();
}
