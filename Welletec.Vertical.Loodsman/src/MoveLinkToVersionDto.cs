using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Moves a link onto another version of its object.
/// </summary>
public class MoveLinkToVersionDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }
}
