using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// File to delete
/// </summary>
public class DeleteFileInputDto
{
    /// <summary>
    /// Version id of the document
    /// </summary>
    [JsonPropertyName("idDocument")]
    public int IdDocument { get; set; }

    /// <summary>
    /// File name
    /// </summary>
    [JsonPropertyName("fileName")]
    public string FileName { get; set; } = string.Empty;

    /// <summary>
    /// Folder of the file
    /// </summary>
    [JsonPropertyName("directory")]
    public string Directory { get; set; } = string.Empty;
}
