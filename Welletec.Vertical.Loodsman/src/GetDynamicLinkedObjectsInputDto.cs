/*
 * Gathers request parameters for JSON: a path of ints, quick parameter values, three lists of link
 * type names split into down, up and horizontal, and scalar ids and flags. Every collection starts
 * as an empty list.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

public class GetDynamicLinkedObjectsInputDto
{
    [JsonPropertyName("path")]
    public ICollection<int> Path { get; set; } = new List<int>();

    /// <summary>
    /// Unlike GetDynamicFullTreeInputDto, the elements here are typed QuickParameterValueDto rather
    /// than object.
    /// </summary>
    [JsonPropertyName("quickParameterValues")]
    public ICollection<QuickParameterValueDto> QuickParameterValues { get; set; } = new List<QuickParameterValueDto>();

    [JsonPropertyName("verticalDownLinkTypes")]
    public ICollection<string> VerticalDownLinkTypes { get; set; } = new List<string>();

    [JsonPropertyName("verticalUpLinkTypes")]
    public ICollection<string> VerticalUpLinkTypes { get; set; } = new List<string>();

    [JsonPropertyName("horizontalLinkTypes")]
    public ICollection<string> HorizontalLinkTypes { get; set; } = new List<string>();

    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    [JsonPropertyName("ruleId")]
    public int RuleId { get; set; }

    [JsonPropertyName("finalProductId")]
    public int FinalProductId { get; set; }

    [JsonPropertyName("fixedContextId")]
    public int FixedContextId { get; set; }

    [JsonPropertyName("isExactStructure")]
    public bool IsExactStructure { get; set; }

    /// <summary>
    /// The wire name differs from the C# name: this property serializes as
    /// objectConfigurationOutputMode, the same key GetDynamicFullTreeInputDto uses.
    /// </summary>
    [JsonPropertyName("objectConfigurationOutputMode")]
    public int DynamicTreeObjectConfigurationOutputModes { get; set; }
}
