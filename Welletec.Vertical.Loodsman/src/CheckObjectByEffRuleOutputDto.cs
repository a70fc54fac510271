using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Version that passes the effectivity rule
/// </summary>
public class CheckObjectByEffRuleOutputDto
{
    /// <summary>
    /// Version id
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }
}
