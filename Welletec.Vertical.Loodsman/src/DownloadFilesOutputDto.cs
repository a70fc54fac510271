using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Downloaded content: one file, or one archive of all requested files.
/// </summary>
public class DownloadFilesOutputDto
{
    [JsonPropertyName("fileContents")]
    public byte[] FileContents { get; set; } = Array.Empty<byte>();
}
