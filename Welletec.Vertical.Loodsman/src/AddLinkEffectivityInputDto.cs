using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Creates an effectivity for a link
/// </summary>
public class AddLinkEffectivityInputDto
{
    /// <summary>
    /// Link id
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    /// Version id
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    /// <summary>
    /// Effectivity type id
    /// </summary>
    [JsonPropertyName("effTypeId")]
    public int EffTypeId { get; set; }
}
