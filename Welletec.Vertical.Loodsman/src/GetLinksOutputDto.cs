/*
 * Describes one link between two versions: its id, type name, a WhoParent value and an optional
 * order.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Связь между двумя версиями
/// </summary>
public class GetLinksOutputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("linkTypeName")]
    public string LinkTypeName { get; set; } = string.Empty;

    [JsonPropertyName("whoParent")]
    public int WhoParent { get; set; }

    /// <summary>
    /// Null when the order is absent.
    /// </summary>
    [JsonPropertyName("linkOrder")]
    public int? LinkOrder { get; set; }
}
