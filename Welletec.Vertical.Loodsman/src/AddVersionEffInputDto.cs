using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Creates an effectivity for a version
/// </summary>
public class AddVersionEffInputDto
{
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

    /// <summary>
    /// End product id
    /// </summary>
    [JsonPropertyName("finalProductId")]
    public int FinalProductId { get; set; }
}
