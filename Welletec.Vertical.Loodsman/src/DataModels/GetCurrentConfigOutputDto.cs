using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Variant of the current configuration
/// </summary>
public class GetCurrentConfigOutputDto
{
    /// <summary>
    /// Change group id
    /// </summary>
    [JsonPropertyName("changeGroupId")]
    public int ChangeGroupId { get; set; }

    /// <summary>
    /// Change variant id
    /// </summary>
    [JsonPropertyName("changeVariantId")]
    public int ChangeVariantId { get; set; }

    /// <summary>
    /// Change variant name
    /// </summary>
    [JsonPropertyName("changeVariantName")]
    public string ChangeVariantName { get; set; } = string.Empty;
}
