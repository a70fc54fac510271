using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Component of an effectivity rule
/// </summary>
public class GetRuleComponentsOutputDto
{
    /// <summary>
    /// Component id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Position of the component in the rule
    /// </summary>
    [JsonPropertyName("position")]
    public int Position { get; set; }
}
