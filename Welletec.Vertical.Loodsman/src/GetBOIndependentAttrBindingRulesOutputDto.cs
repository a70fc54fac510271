using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Binding rule of an independent attribute of a business object
/// </summary>
public class GetBOIndependentAttrBindingRulesOutputDto
{
    /// <summary>
    /// Rule id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Rule name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
