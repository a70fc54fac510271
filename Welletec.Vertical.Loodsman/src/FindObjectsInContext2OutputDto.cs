/*
 * Carries one found object between JSON and code; each JsonPropertyName attribute fixes the
 * camelCase key, so renaming a property keeps the wire format but changing an attribute string
 * breaks it.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Объект, найденный по схеме поиска
/// </summary>
public class FindObjectsInContext2OutputDto
{
    [JsonPropertyName("idType")]
    public int IdType { get; set; }

    [JsonPropertyName("idState")]
    public int IdState { get; set; }

    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    /// <summary>
    /// Starts empty, so a reply without this key leaves an empty string rather than null.
    /// </summary>
    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

    [JsonPropertyName("idLock")]
    public int IdLock { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;
}
