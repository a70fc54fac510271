using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Binding rule of an independent link attribute of a business object
/// </summary>
public class GetBOIndependentLinkAttrBindingRulesOutputDto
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
