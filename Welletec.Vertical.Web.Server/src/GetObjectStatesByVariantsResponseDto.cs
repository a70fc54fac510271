namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Ответ получения состояний объекта по вариантам
/// </summary>
public class GetObjectStatesByVariantsResponseDto
{
    /// <summary>
    ///     Id варианта
    /// </summary>
    [JsonPropertyName("variantId")]
    public int VariantId { get; set; }

    /// <summary>
    ///     Состояние шаблонизации
    /// </summary>
    [JsonPropertyName("templatedState")]
    public TechObjectTemplatedStates TemplatedState { get; set; }

    /// <summary>
    ///     Id линка для получения настроек печатной формы шаблона (если не 0)
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Id ревизии для получения настроек печатной формы шаблона (если не 0)
    /// </summary>
    [JsonPropertyName("checkoutId")]
    public int CheckoutId { get; set; }
}
