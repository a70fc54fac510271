using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Объект в таблице NV_OBJC_PROPS
/// </summary>
public class GetObjectsForVariantsOutputDto
{
    /// <summary>
    /// Индентификатор вариантов в прикладной таблице
    /// </summary>
    [JsonPropertyName("variantId")]
    public List<int> VariantIds { get; set; } = new List<int>();
    /// <summary>
    /// Индентификатор версий
    /// </summary>
    [JsonPropertyName("versionId")]
    public List<int> VersionIds { get; set; } = new List<int>();
}
