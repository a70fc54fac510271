using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Document that already holds a file of the name
/// </summary>
public class CheckFileNameExOutputDto
{
    /// <summary>
    /// Version id of the document
    /// </summary>
    [JsonPropertyName("idDocument")]
    public int IdDocument { get; set; }

    /// <summary>
    /// Type name
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    /// <summary>
    /// Key attribute (name) of the document
    /// </summary>
    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;
}
