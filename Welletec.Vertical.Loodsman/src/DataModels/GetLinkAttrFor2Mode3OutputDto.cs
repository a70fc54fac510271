using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Access of the current role to a link attribute in a state of the parent
/// </summary>
public class GetLinkAttrFor2Mode3OutputDto
{
    /// <summary>
    /// Attribute name
    /// </summary>
    [JsonPropertyName("attributeName")]
    public string AttributeName { get; set; } = string.Empty;

    /// <summary>
    /// State id of the parent
    /// </summary>
    [JsonPropertyName("stateId")]
    public int StateId { get; set; }

    /// <summary>
    /// Access level of the role: 1 read, above 1 edit
    /// </summary>
    [JsonPropertyName("accessLevelByRole")]
    public int AccessLevelByRole { get; set; }
}
