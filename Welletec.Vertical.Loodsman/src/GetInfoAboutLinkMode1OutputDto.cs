/*
 * Holds link attributes returned in mode 1 as JSON.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Атрибуты связи (режим 1)
/// </summary>
public class GetInfoAboutLinkMode1OutputDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Nullable, so a JSON null or a missing key stays null instead of 0.
    /// </summary>
    [JsonPropertyName("maxQuantity")]
    public double? MaxQuantity { get; set; }

    [JsonPropertyName("linkOrder")]
    public int? LinkOrder { get; set; }
}
