using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Variants that make up the current configuration
/// </summary>
public class SetCurrentConfigInputDto
{
    /// <summary>
    /// Change variant ids
    /// </summary>
    [JsonPropertyName("changeVariantIds")]
    public List<int> ChangeVariantIds { get; set; } = new List<int>();
}
