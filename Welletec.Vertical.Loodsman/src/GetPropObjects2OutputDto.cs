/*
 * Holds one object version's ids (version, type, state, main), product name, version number,
 * access level, lock and location.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Свойства версии объекта
/// </summary>
public class GetPropObjects2OutputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    [JsonPropertyName("idType")]
    public int IdType { get; set; }

    [JsonPropertyName("idState")]
    public int IdState { get; set; }

    [JsonPropertyName("mainId")]
    public int MainId { get; set; }

    /// <summary>
    /// Nullable here, unlike in GetVersionList2OutputDto and FindObjectsInContext2OutputDto, so a
    /// null product binds as null.
    /// </summary>
    [JsonPropertyName("product")]
    public string? Product { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

    [JsonPropertyName("idLock")]
    public int IdLock { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;
}
