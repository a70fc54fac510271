/*
 * Maps four JSON string properties, each starting empty so that a key missing from the payload
 * leaves an empty string rather than null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Shares its simple name with System.IO.FileInfo, so code that imports both namespaces must
/// qualify which one it means.
/// </summary>
public class FileInfo
{
    [JsonPropertyName("filename")]
    public string Filename { get; set; } = string.Empty;

    [JsonPropertyName("localname")]
    public string Localname { get; set; } = string.Empty;

    [JsonPropertyName("newFilename")]
    public string NewFilename { get; set; } = string.Empty;

    [JsonPropertyName("newLocalname")]
    public string NewLocalname { get; set; } = string.Empty;
}
