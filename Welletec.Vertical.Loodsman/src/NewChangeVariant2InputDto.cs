using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Creates a variant in a change group
/// </summary>
public class NewChangeVariant2InputDto
{
    /// <summary>
    /// Change group id
    /// </summary>
    [JsonPropertyName("changeGroupId")]
    public int ChangeGroupId { get; set; }

    /// <summary>
    /// Basic variant
    /// </summary>
    [JsonPropertyName("isBasic")]
    public bool IsBasic { get; set; }

    /// <summary>
    /// Variant name
    /// </summary>
    [JsonPropertyName("changeVariantName")]
    public string ChangeVariantName { get; set; } = string.Empty;
}
