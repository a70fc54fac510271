/*
 * Holds the creator names and the creation and last-change times of an object version, as returned
 * in mode 13.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Сведения о создании и изменении версии объекта (режим 13)
/// </summary>
public class GetInfoAboutVersionMode13OutputDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("fullName")]
    public string FullName { get; set; } = string.Empty;

    [JsonPropertyName("dateOfCreate")]
    public DateTime DateOfCreate { get; set; }

    /// <summary>
    /// The attribute string, not the property name, decides which JSON key binds here, so the key
    /// must stay spelled dateModifity.
    /// </summary>
    [JsonPropertyName("dateModifity")]
    public DateTime DateModifity { get; set; }
}
