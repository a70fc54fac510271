using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Configuration kept for an object
/// </summary>
public class GetObjectConfigListOutputDto
{
    /// <summary>
    /// Configuration id
    /// </summary>
    [JsonPropertyName("configId")]
    public int ConfigId { get; set; }

    /// <summary>
    /// Configuration name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
