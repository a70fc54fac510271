namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Описание сервера
/// </summary>
public class ServerDescriptionExDto
{
    /// <summary>
    ///     Идентификатор сервера в наборе продуктов
    /// </summary>
    [JsonPropertyName("identifier")]
    public string Identifier { get; set; } = string.Empty;

    /// <summary>
    ///     Версия сервера
    /// </summary>
    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    /// <summary>
    ///     Идентификатор продукта
    /// </summary>
    [JsonPropertyName("productId")]
    public Guid ProductId { get; set; }

    /// <summary>
    ///     Адрес общего сервера
    /// </summary>
    [JsonPropertyName("commonServerAddress")]
    public string CommonServerAddress { get; set; } = string.Empty;
}
