using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Access of the current role to an attribute of the type in a state (information about the type, mode 13)
/// </summary>
public class GetInfoAboutTypeMode13OutputDto
{
    /// <summary>
    /// Attribute id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Attribute name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// State id
    /// </summary>
    [JsonPropertyName("stateId")]
    public int StateId { get; set; }

    /// <summary>
    /// Access level of the role: 1 read, above 1 edit
    /// </summary>
    [JsonPropertyName("accessLevelByRole")]
    public int AccessLevelByRole { get; set; }
}
