/*
 * Describes one file attached to an object version in mode 7; lists of it are nested inside
 * GetInfoAboutVersionsMode7OutputDto.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Файл версии объекта (режим 7)
/// </summary>
public class GetInfoAboutVersionMode7OutputDto
{
    [JsonPropertyName("idFile")]
    public int IdFile { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("localName")]
    public string LocalName { get; set; } = string.Empty;

    /// <summary>
    /// A long, so file sizes past the int range still bind.
    /// </summary>
    [JsonPropertyName("size")]
    public long Size { get; set; }

    [JsonPropertyName("dateOfCreate")]
    public DateTime DateOfCreate { get; set; }

    /// <summary>
    /// The name alone does not set DateTimeKind: System.Text.Json gives Utc only for text ending in
    /// Z.
    /// </summary>
    [JsonPropertyName("modifiedUtc")]
    public DateTime ModifiedUtc { get; set; }

    /// <summary>
    /// Не 0 - только для чтения
    /// </summary>
    [JsonPropertyName("readOnly")]
    public int ReadOnly { get; set; }
}
