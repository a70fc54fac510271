using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Changes or deletes a change group
/// </summary>
public class UpChangeGroup2InputDto
{
    /// <summary>
    /// Change group id
    /// </summary>
    [JsonPropertyName("changeGroupId")]
    public int ChangeGroupId { get; set; }

    /// <summary>
    /// Group type
    /// </summary>
    [JsonPropertyName("groupType")]
    public int GroupType { get; set; }

    /// <summary>
    /// Delete the group
    /// </summary>
    [JsonPropertyName("delete")]
    public bool Delete { get; set; }

    /// <summary>
    /// New name
    /// </summary>
    [JsonPropertyName("newName")]
    public string NewName { get; set; } = string.Empty;
}
