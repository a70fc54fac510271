/*
 * Holds one version of an object with its parent version id, type, state, product, version number,
 * access level and lock.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Версия объекта
/// </summary>
public class GetVersionList2OutputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    /// <summary>
    /// Stays 0 when the key is absent; a JSON null here would fail to deserialize because the field
    /// is a non-nullable int.
    /// </summary>
    [JsonPropertyName("idParentVersion")]
    public int IdParentVersion { get; set; }

    [JsonPropertyName("idType")]
    public int IdType { get; set; }

    [JsonPropertyName("idState")]
    public int IdState { get; set; }

    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

    [JsonPropertyName("idLock")]
    public int IdLock { get; set; }
}
