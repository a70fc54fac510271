using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// File name to check
/// </summary>
public class CheckFileNameExInputDto
{
    /// <summary>
    /// File name
    /// </summary>
    [JsonPropertyName("fileName")]
    public string FileName { get; set; } = string.Empty;

    /// <summary>
    /// Local file name
    /// </summary>
    [JsonPropertyName("localname")]
    public string Localname { get; set; } = string.Empty;
}
