/*
 * Pairs a parent type, given by id and name, with a child type and a link type, each given by id,
 * name and alias, plus a set of numeric flags and codes. All strings default to empty, so absent
 * text keys leave empty strings.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

public class GetAllTypeLinksOutputDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("parentTypeId")]
    public int ParentTypeId { get; set; }

    [JsonPropertyName("parentTypeName")]
    public string ParentTypeName { get; set; } = string.Empty;

    [JsonPropertyName("childTypeId")]
    public int ChildTypeId { get; set; }

    [JsonPropertyName("childTypeName")]
    public string ChildTypeName { get; set; } = string.Empty;

    [JsonPropertyName("childTypeAlias")]
    public string ChildTypeAlias { get; set; } = string.Empty;

    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    [JsonPropertyName("linkTypeName")]
    public string LinkTypeName { get; set; } = string.Empty;

    [JsonPropertyName("linkTypeAlias")]
    public string LinkTypeAlias { get; set; } = string.Empty;

    [JsonPropertyName("isQuantity")]
    public int IsQuantity { get; set; }

    [JsonPropertyName("inherited")]
    public int Inherited { get; set; }

    [JsonPropertyName("multiplicityRule")]
    public int MultiplicityRule { get; set; }

    [JsonPropertyName("isTransferRights")]
    public int IsTransferRights { get; set; }

    [JsonPropertyName("linksMetaType")]
    public int LinksMetaType { get; set; }

    /// <summary>
    /// The only bool in this class. Its JSON value must be true or false, while flag-like fields
    /// such as IsQuantity must arrive as numbers, because System.Text.Json does not convert between
    /// booleans and numbers by default.
    /// </summary>
    [JsonPropertyName("isMapped")]
    public bool IsMapped { get; set; }

    [JsonPropertyName("onCreateVersion")]
    public int OnCreateVersion { get; set; }

    [JsonPropertyName("onCreateCopy")]
    public int OnCreateCopy { get; set; }

    [JsonPropertyName("isStructural")]
    public int IsStructural { get; set; }

    [JsonPropertyName("isOrdered")]
    public int IsOrdered { get; set; }
}
