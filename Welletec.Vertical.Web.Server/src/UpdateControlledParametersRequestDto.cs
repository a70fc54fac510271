namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос обновления контролируемых параметров операции контроля
/// </summary>
public class UpdateControlledParametersRequestDto
{
    /// <summary>
    ///     Связь с операцией контроля
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Фильтр для перенумерации дочерних объектов операции
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
