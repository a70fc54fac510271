using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Variant to take out of the current configuration
/// </summary>
public class DelConfigVariantInputDto
{
    /// <summary>
    /// Change variant id
    /// </summary>
    [JsonPropertyName("changeVariantId")]
    public int ChangeVariantId { get; set; }
}
