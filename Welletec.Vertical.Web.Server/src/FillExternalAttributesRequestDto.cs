namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос заполнения атрибутов объекта из внешнего источника
/// </summary>
public class FillExternalAttributesRequestDto
{
    /// <summary>
    ///     Имена атрибутов (пусто - все атрибуты с привязкой)
    /// </summary>
    [JsonPropertyName("names")]
    public List<string> Names { get; set; } = new();

    /// <summary>
    ///     Имя или путь к файлу-источнику
    /// </summary>
    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;
}
