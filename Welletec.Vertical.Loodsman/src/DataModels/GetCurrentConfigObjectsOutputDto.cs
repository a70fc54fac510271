using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Object of the current configuration
/// </summary>
public class GetCurrentConfigObjectsOutputDto
{
    /// <summary>
    /// Version id
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }
}
