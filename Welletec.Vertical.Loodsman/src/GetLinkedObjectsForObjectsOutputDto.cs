/*
 * Holds one row of a link lookup over several objects: the parent id, the link with its type name,
 * quantity and order, and the child version's type, state, product, version, access level and
 * lock.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Объект, связанный с одним из заданных объектов
/// </summary>
public class GetLinkedObjectsForObjectsOutputDto
{
    [JsonPropertyName("idParent")]
    public int IdParent { get; set; }

    [JsonPropertyName("idLink")]
    public int IdLink { get; set; }

    [JsonPropertyName("linkTypeName")]
    public string LinkTypeName { get; set; } = string.Empty;

    /// <summary>
    /// MaxQuantity and LinkOrder are the only nullable values here; they stay null when the JSON
    /// omits them or sends null.
    /// </summary>
    [JsonPropertyName("maxQuantity")]
    public double? MaxQuantity { get; set; }

    [JsonPropertyName("linkOrder")]
    public int? LinkOrder { get; set; }

    [JsonPropertyName("idChild")]
    public int IdChild { get; set; }

    [JsonPropertyName("idType")]
    public int IdType { get; set; }

    [JsonPropertyName("idState")]
    public int IdState { get; set; }

    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

    [JsonPropertyName("idLock")]
    public int IdLock { get; set; }
}
