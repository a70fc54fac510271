using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Edited external object XML, base64 of its UTF-8 bytes.
/// </summary>
public class UpdateBoObjectInputDto
{
    [JsonPropertyName("updatedBoObject")]
    public string UpdatedBoObject { get; set; } = string.Empty;
}
