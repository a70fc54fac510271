using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Turns the use of the current configuration on or off
/// </summary>
public class UseCurrentConfigInputDto
{
    /// <summary>
    /// Use the current configuration
    /// </summary>
    [JsonPropertyName("useCurrentConfig")]
    public bool UseCurrentConfig { get; set; }
}
