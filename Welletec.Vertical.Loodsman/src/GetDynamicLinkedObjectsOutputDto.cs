using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Object linked to a version under the effectivity rule
/// </summary>
public class GetDynamicLinkedObjectsOutputDto
{
    /// <summary>
    /// Link id
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    /// Link type id
    /// </summary>
    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    /// <summary>
    /// Link direction: 0 when the version is the parent
    /// </summary>
    [JsonPropertyName("linkDirection")]
    public int LinkDirection { get; set; }

    /// <summary>
    /// Order of the link
    /// </summary>
    [JsonPropertyName("linkOrder")]
    public int LinkOrder { get; set; }

    /// <summary>
    /// Version id of the linked object
    /// </summary>
    [JsonPropertyName("linkedVersionId")]
    public int LinkedVersionId { get; set; }

    /// <summary>
    /// Id of the linked object (all its versions)
    /// </summary>
    [JsonPropertyName("mainId")]
    public int MainId { get; set; }

    /// <summary>
    /// Type id
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }

    /// <summary>
    /// State id
    /// </summary>
    [JsonPropertyName("stateId")]
    public int StateId { get; set; }

    /// <summary>
    /// Key attribute (name) of the object
    /// </summary>
    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    /// <summary>
    /// Access level of the current user
    /// </summary>
    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

    /// <summary>
    /// Id of the checkout that holds the object, 0 when none
    /// </summary>
    [JsonPropertyName("lockId")]
    public int LockId { get; set; }

    /// <summary>
    /// Location (external id) of the object
    /// </summary>
    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;

    /// <summary>
    /// Number of versions that pass the rule
    /// </summary>
    [JsonPropertyName("passedVersions")]
    public int PassedVersions { get; set; }

    /// <summary>
    /// Ids of the passed versions, comma-separated
    /// </summary>
    [JsonPropertyName("versionIds")]
    public string VersionIds { get; set; } = string.Empty;

    /// <summary>
    /// Numbers of the passed versions, comma-separated
    /// </summary>
    [JsonPropertyName("versions")]
    public string? Versions { get; set; }
}
