/*
 * JSON request body that finds an object by type and current product name and gives the name it
 * should take.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Renames an object (its product name).
/// </summary>
public class UpObjectInputDto
{
    [JsonPropertyName("typeName")]
    public string TypeName { get; set; } = string.Empty;

    /// <summary>
    /// Current name, used with TypeName to find the object; NewProductName replaces it.
    /// </summary>
    [JsonPropertyName("productName")]
    public string ProductName { get; set; } = string.Empty;

    [JsonPropertyName("newProductName")]
    public string NewProductName { get; set; } = string.Empty;
}
