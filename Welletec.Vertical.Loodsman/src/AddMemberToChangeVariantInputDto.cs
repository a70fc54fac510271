using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Adds a link to a change variant
/// </summary>
public class AddMemberToChangeVariantInputDto
{
    /// <summary>
    /// Link id
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    /// Change variant id
    /// </summary>
    [JsonPropertyName("changeVariantId")]
    public int ChangeVariantId { get; set; }
}
