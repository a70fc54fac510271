using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Parameter value of an effectivity rule
/// </summary>
public class QuickParameterValueDto
{
    /// <summary>
    /// Parameter type
    /// </summary>
    [JsonPropertyName("type")]
    public int Type { get; set; }

    /// <summary>
    /// Parameter name (attribute parameters only)
    /// </summary>
    [JsonPropertyName("name")]
    public string? Name { get; set; }

    /// <summary>
    /// Value
    /// </summary>
    [JsonPropertyName("value")]
    public string? Value { get; set; }

    /// <summary>
    /// Any value passes
    /// </summary>
    [JsonPropertyName("isAnyValue")]
    public bool IsAnyValue { get; set; }
}
