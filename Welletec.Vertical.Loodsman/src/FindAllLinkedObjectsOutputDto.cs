/*
 * Shapes one linked-object record for JSON through System.Text.Json, using camelCase wire names.
 * Strings default to empty, and every other field is a plain int. A JSON null or a boolean in any
 * of those int slots therefore makes deserialization throw rather than fall back to zero.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

public class FindAllLinkedObjectsOutputDto
{
    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    [JsonPropertyName("idType")]
    public int IdType { get; set; }

    [JsonPropertyName("idState")]
    public int IdState { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("idLock")]
    public int IdLock { get; set; }

    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

    /// <summary>
    /// Label is numeric, while LabelName carries the text.
    /// </summary>
    [JsonPropertyName("label")]
    public int Label { get; set; }

    [JsonPropertyName("labelName")]
    public string LabelName { get; set; } = string.Empty;

    [JsonPropertyName("used")]
    public int Used { get; set; }

    [JsonPropertyName("parentAccessDenied")]
    public int ParentAccessDenied { get; set; }
    
    [JsonPropertyName("parentLockDenied")]
    public int ParentLockDenied { get; set; }
}
