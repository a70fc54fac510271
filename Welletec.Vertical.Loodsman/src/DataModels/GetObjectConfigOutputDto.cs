using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Variant of a kept configuration
/// </summary>
public class GetObjectConfigOutputDto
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
}
