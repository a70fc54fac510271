using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web;

/// <summary>
/// Объект для ответа на запрос
/// </summary>
public class AddObjectsGatheringResponseDto
{
    /// <summary>
    /// Идентификатор созданного объекта
    /// </summary>
    [JsonPropertyName("targetObjectId")]
    public int TargetObjectId { get; set; }

    /// <summary>
    /// Идентификатор созданной связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }
}
