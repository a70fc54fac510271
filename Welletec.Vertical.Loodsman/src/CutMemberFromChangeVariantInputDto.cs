using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Takes a link out of a change variant
/// </summary>
public class CutMemberFromChangeVariantInputDto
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
