/*
 * Flat JSON record that pairs a variant id and a templated state with object, parent and link ids,
 * under fixed camelCase property names.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

public class TechObjectStatesByVariantsDto
{
    [JsonPropertyName("variantId")]
    public int VariantId { get; set; }

    [JsonPropertyName("templatedState")]
    public TechObjectTemplatedStates TemplatedState { get; set; }

    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    [JsonPropertyName("parentId")]
    public int ParentId { get; set; }

    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }
}
