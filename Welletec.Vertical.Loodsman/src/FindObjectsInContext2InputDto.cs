/*
 * Bundles two strings and an int for JSON. The string defaults keep an unset Context or
 * SchemeSearch from serializing as null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

public class FindObjectsInContext2InputDto
{
    [JsonPropertyName("context")]
    public string Context { get; set; } = string.Empty;

    [JsonPropertyName("schemeSearch")]
    public string SchemeSearch { get; set; } = string.Empty;

    [JsonPropertyName("parameter")]
    public int Parameter { get; set; }
}
