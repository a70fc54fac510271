/*
 * Holds one object linked to a version: the version, the link and its type, with an optional
 * quantity and order.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Объект, связанный с версией
/// </summary>
public class GetLObjsOutputDto
{
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    /// <summary>
    /// MaxQuantity and LinkOrder are nullable and stay null when absent.
    /// </summary>
    [JsonPropertyName("maxQuantity")]
    public double? MaxQuantity { get; set; }

    [JsonPropertyName("linkOrder")]
    public int? LinkOrder { get; set; }
}
