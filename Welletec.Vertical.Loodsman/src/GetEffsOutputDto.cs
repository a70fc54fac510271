using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Effectivity type
/// </summary>
public class GetEffsOutputDto
{
    /// <summary>
    /// Effectivity type id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Effectivity type name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The effectivity may refer to the end product
    /// </summary>
    [JsonPropertyName("canRefEndProduct")]
    public bool CanRefEndProduct { get; set; }
}
