using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Puts an object into a change group
/// </summary>
public class SetChangeGroupForObjInputDto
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
