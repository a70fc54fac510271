using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Deletes a kept configuration
/// </summary>
public class DropObjectConfigInputDto
{
    /// <summary>
    /// Configuration id
    /// </summary>
    [JsonPropertyName("configId")]
    public int ConfigId { get; set; }
}
