/*
 * Describes one row of a tree result: link ids, the parent version, the type and the linked
 * version. Its strings have no initializers, so absent text stays null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

public class GetDynamicFullTreeOutputDto
{
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    [JsonPropertyName("mainId")]
    public int MainId { get; set; }

    [JsonPropertyName("parentVersionId")]
    public int ParentVersionId { get; set; }

    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }

    [JsonPropertyName("product")]
    public string Product { get; set; }

    [JsonPropertyName("passedVersionsCount")]
    public int PassedVersionsCount { get; set; }

    /// <summary>
    /// Version ids and version numbers each come as a single string next to PassedVersionsCount;
    /// this class neither splits them nor checks them against the count.
    /// </summary>
    [JsonPropertyName("passedVersionIds")]
    public string PassedVersionIds { get; set; }

    [JsonPropertyName("passedVersionNumbers")]
    public string PassedVersionNumbers { get; set; }

    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    [JsonPropertyName("linkedVersionId")]
    public int LinkedVersionId { get; set; }

    [JsonPropertyName("linkDirection")]
    public int LinkDirection { get; set; }
}
