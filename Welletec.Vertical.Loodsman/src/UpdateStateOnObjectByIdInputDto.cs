using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Moves an object version to the named state.
/// </summary>
public class UpdateStateOnObjectByIdInputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    [JsonPropertyName("stateName")]
    public string StateName { get; set; } = string.Empty;
}
