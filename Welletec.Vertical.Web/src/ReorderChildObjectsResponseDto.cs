using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web;

/// <summary>
/// Объект для ответа на запрос
/// </summary>
public class ReorderChildObjectsResponseDto
{
    /// <summary>
    /// Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    /// Порядковый номер
    /// </summary>
    [JsonPropertyName("order")]
    public int? Order { get; set; }
}
