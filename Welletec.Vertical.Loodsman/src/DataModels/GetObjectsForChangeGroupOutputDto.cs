using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Object of a change group
/// </summary>
public class GetObjectsForChangeGroupOutputDto
{
    /// <summary>
    /// Version id
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }
}
