/*
 * Holds both ends and the type name of a link, as returned in mode 2, mapped through the camelCase
 * keys of its attributes.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Концы и тип связи (режим 2)
/// </summary>
public class GetInfoAboutLinkMode2OutputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("parentId")]
    public int ParentId { get; set; }

    [JsonPropertyName("childId")]
    public int ChildId { get; set; }

    [JsonPropertyName("linkTypeName")]
    public string LinkTypeName { get; set; } = string.Empty;

    /// <summary>
    /// Null when the JSON sends null or has no such key.
    /// </summary>
    [JsonPropertyName("linkOrder")]
    public int? LinkOrder { get; set; }
}
