/*
 * JSON shape of templated variant data under fixed property names. Every collection starts empty,
 * so JSON that lacks those properties still yields empty collections rather than null ones.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

public class TechObjectVariativeDataDto
{
    [JsonPropertyName("templatedState")]
    public TechObjectTemplatedStates TemplatedState { get; set; }

    [JsonPropertyName("originalObjectId")]
    public int OriginalObjectId { get; set; }

    [JsonPropertyName("originalLinkId")]
    public int OriginalLinkId { get; set; }

    /// <summary>
    /// The integer keys are written as JSON object property names.
    /// </summary>
    [JsonPropertyName("externalChildrenStates")]
    public Dictionary<int, TechObjectTemplatedStates> ExternalChildrenStates { get; set; } = [];

    [JsonPropertyName("originalObjectKeyAttr")]
    public string OriginalObjectKeyAttr { get; set; } = string.Empty;

    /// <summary>
    /// Marked obsolete, so any use of it in code draws a build warning. VariativeObjectsFamilies
    /// carries int-to-int pairs alongside it.
    /// </summary>
    [JsonPropertyName("variativeObjects")]
    [Obsolete("Будет убрано, после того, как все ТТП будут переведены на работу с идентификаторами семейств")]
    public List<KeyValuePair<int, string>> VariativeObjects { get; set; } = [];

    [JsonPropertyName("variativeObjectsFamilies")]
    public List<KeyValuePair<int, int>> VariativeObjectsFamilies { get; set; } = [];

    [JsonPropertyName("excludedChildrenObjects")]
    public List<KeyValuePair<int, int>> ExcludedChildrenObjects { get; set; } = [];
}
