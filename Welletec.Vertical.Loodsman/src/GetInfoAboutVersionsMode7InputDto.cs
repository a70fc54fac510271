/*
 * Names one object version whose files are requested, by type, product and version number together
 * with a version id.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Версия объекта, файлы которой запрашиваются
/// </summary>
public class GetInfoAboutVersionsMode7InputDto
{
    [JsonPropertyName("typeName")]
    public string TypeName { get; set; } = string.Empty;

    [JsonPropertyName("productName")]
    public string ProductName { get; set; } = string.Empty;

    [JsonPropertyName("versionNumber")]
    public string VersionNumber { get; set; } = string.Empty;

    /// <summary>
    /// Stays 0 when the key is absent from the JSON.
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }
}
