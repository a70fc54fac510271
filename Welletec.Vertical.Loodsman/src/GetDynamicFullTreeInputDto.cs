/*
 * Collects request parameters for JSON serialization. Both collections start as empty lists, so
 * they serialize as [] rather than null when left unset.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

public class GetDynamicFullTreeInputDto
{
    /// <summary>
    /// Typed as object, so System.Text.Json writes each element according to its runtime type and
    /// reads elements back as JsonElement values.
    /// </summary>
    [JsonPropertyName("quickParameterValues")]
    public ICollection<object> QuickParameterValues { get; set; } = new List<object>();

    [JsonPropertyName("linkTypeNames")]
    public List<string> LinkTypeNames { get; set; } = new List<string>();

    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    [JsonPropertyName("ruleId")]
    public int RuleId { get; set; }

    [JsonPropertyName("finalProductId")]
    public int FinalProductId { get; set; }

    [JsonPropertyName("isExactStructure")]
    public bool IsExactStructure { get; set; }

    [JsonPropertyName("includeRootRow")]
    public bool IncludeRootRow { get; set; }

    [JsonPropertyName("onlyPassedVersions")]
    public bool OnlyPassedVersions { get; set; }

    [JsonPropertyName("objectConfigurationOutputMode")]
    public int ObjectConfigurationOutputMode { get; set; }
}
