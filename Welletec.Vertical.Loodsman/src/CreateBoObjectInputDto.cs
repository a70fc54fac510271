using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Parameters for creating an object from an external (business) object.
/// </summary>
public class CreateBoObjectInputDto
{
    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;

    [JsonPropertyName("manyToOneProduct")]
    public string ManyToOneProduct { get; set; } = string.Empty;

    [JsonPropertyName("withLinks")]
    public bool WithLinks { get; set; }
}
