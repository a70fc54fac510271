using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Takes an object out of a change group
/// </summary>
public class DropChangeGroupForObjInputDto
{
    /// <summary>
    /// Version id
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    /// <summary>
    /// Change group id
    /// </summary>
    [JsonPropertyName("changeGroupId")]
    public int ChangeGroupId { get; set; }
}
