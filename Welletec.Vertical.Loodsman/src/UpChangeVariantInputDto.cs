using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Changes or deletes a change variant
/// </summary>
public class UpChangeVariantInputDto
{
    /// <summary>
    /// Change variant id
    /// </summary>
    [JsonPropertyName("changeVariantId")]
    public int ChangeVariantId { get; set; }

    /// <summary>
    /// Basic variant
    /// </summary>
    [JsonPropertyName("isBasic")]
    public bool IsBasic { get; set; }

    /// <summary>
    /// Delete the variant
    /// </summary>
    [JsonPropertyName("delete")]
    public bool Delete { get; set; }

    /// <summary>
    /// New name
    /// </summary>
    [JsonPropertyName("newName")]
    public string NewName { get; set; } = string.Empty;
}
