using System.Text.Json.Serialization;

namespace Welletec.Vertical.Polynom;

/// <summary>
/// Classification object; Path lists the groups and catalogues it lies in.
/// </summary>
public class ClassificationObjectDto : IdentifiableObjectDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("path")]
    public List<IdentifiableObjectDto> Path { get; set; } = new();
}
