namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос изменения атрибута объекта
/// </summary>
public class UpdateObjectAttributeRequestDto
{
    /// <summary>
    ///     Имя атрибута
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     Значение в виде текста JSON
    /// </summary>
    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;
}
