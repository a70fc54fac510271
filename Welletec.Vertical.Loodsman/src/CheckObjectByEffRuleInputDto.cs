using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Finds the versions of an object that pass an effectivity rule
/// </summary>
public class CheckObjectByEffRuleInputDto
{
    /// <summary>
    /// Type name
    /// </summary>
    [JsonPropertyName("typeName")]
    public string TypeName { get; set; } = string.Empty;

    /// <summary>
    /// Key attribute (name) of the object
    /// </summary>
    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    /// <summary>
    /// Rule id
    /// </summary>
    [JsonPropertyName("ruleId")]
    public int RuleId { get; set; }

    /// <summary>
    /// Parameters, each an array [type, name, value, any value 1/0]
    /// </summary>
    [JsonPropertyName("quickParamValues")]
    public ICollection<object> QuickParamValues { get; set; } = new List<object>();

    /// <summary>
    /// Version id of the context (end product)
    /// </summary>
    [JsonPropertyName("contextVersionId")]
    public int ContextVersionId { get; set; }
}
