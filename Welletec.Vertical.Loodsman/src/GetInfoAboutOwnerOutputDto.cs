/*
 * Holds the creator names and the creation time of one object version, keyed by IdVersion.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Сведения о создателе версии объекта
/// </summary>
public class GetInfoAboutOwnerOutputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    /// <summary>
    /// Declared nullable, unlike the strings in most sibling DTOs, so callers must check Name and
    /// FullName for null.
    /// </summary>
    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("fullName")]
    public string? FullName { get; set; }

    [JsonPropertyName("created")]
    public DateTime Created { get; set; }
}
