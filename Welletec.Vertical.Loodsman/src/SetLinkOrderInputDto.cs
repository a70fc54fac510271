using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// New order of a link among its siblings.
/// </summary>
public class SetLinkOrderInputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("linkOrder")]
    public int LinkOrder { get; set; }
}
