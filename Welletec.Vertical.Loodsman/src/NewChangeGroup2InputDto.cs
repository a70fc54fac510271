using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Creates a change group for a version
/// </summary>
public class NewChangeGroup2InputDto
{
    /// <summary>
    /// Version id
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    /// <summary>
    /// Group type
    /// </summary>
    [JsonPropertyName("groupType")]
    public int GroupType { get; set; }

    /// <summary>
    /// Group name
    /// </summary>
    [JsonPropertyName("changeGroupName")]
    public string ChangeGroupName { get; set; } = string.Empty;
}
