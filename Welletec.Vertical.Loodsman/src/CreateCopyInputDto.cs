using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Parameters for copying an object version, with its files renamed as listed.
/// </summary>
public class CreateCopyInputDto
{
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    [JsonPropertyName("productName")]
    public string ProductName { get; set; } = string.Empty;

    [JsonPropertyName("stateName")]
    public string StateName { get; set; } = string.Empty;

    [JsonPropertyName("params")]
    public int Params { get; set; }

    [JsonPropertyName("fileList")]
    public List<FileInfo> FileList { get; set; } = new();
}
