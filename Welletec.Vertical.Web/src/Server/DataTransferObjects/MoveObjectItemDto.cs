using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
/// DTO для перемещения объекта
/// </summary>
public class MoveObjectItemDto
{
    /// <summary>
    /// ID связи с объектом (из Object.Links.Items)
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    /// Полный путь объекта (из DataObject.Location), с которым связано перемещение объекта
    /// </summary>
    [JsonPropertyName("filterFrom")]
    public string FilterFrom { get; set; } = string.Empty;
}
