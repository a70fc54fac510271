using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Effectivity of a link
/// </summary>
public class GetLinkVersionEffectivitiesOutputDto
{
    /// <summary>
    /// Effectivity id
    /// </summary>
    [JsonPropertyName("effId")]
    public int EffId { get; set; }

    /// <summary>
    /// Effectivity type id
    /// </summary>
    [JsonPropertyName("effTypeId")]
    public int EffTypeId { get; set; }

    /// <summary>
    /// Effectivity type name
    /// </summary>
    [JsonPropertyName("effTypeName")]
    public string EffTypeName { get; set; } = string.Empty;
}
