namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос двоичного значения атрибута
/// </summary>
public class GetTechAttributeBinaryValueRequestDto
{
    /// <summary>
    ///     Имя атрибута
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
