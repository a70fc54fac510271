namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос на получение состояний объекта по вариантам
/// </summary>
public class GetObjectStatesByVariantsRequestDto
{
    /// <summary>
    ///     Id линка
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Id вариантов
    /// </summary>
    [JsonPropertyName("variantsIds")]
    public IReadOnlyList<int> VariantsIds { get; set; } = new List<int>();
}
