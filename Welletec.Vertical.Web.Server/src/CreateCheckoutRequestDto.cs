namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос создания расслоения
/// </summary>
public class CreateCheckoutRequestDto
{
    /// <summary>
    ///     Идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    ///     Описание расслоения
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;
}
