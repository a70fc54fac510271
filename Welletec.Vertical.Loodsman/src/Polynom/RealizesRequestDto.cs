using System.Text.Json.Serialization;

namespace Welletec.Vertical.Polynom;

/// <summary>
/// Asks whether Owner realizes the given concepts.
/// </summary>
public class RealizesRequestDto
{
    [JsonPropertyName("owner")]
    public IdentifiableObjectDto Owner { get; set; } = new();

    [JsonPropertyName("concepts")]
    public List<ConceptDto> Concepts { get; set; } = new();
}

/// <summary>
/// Concept named by its absolute code.
/// </summary>
public class ConceptDto
{
    [JsonPropertyName("absoluteCode")]
    public string AbsoluteCode { get; set; } = string.Empty;
}
