/*
 * Serialized to JSON under camelCase names; both strings start empty, so unset ones go out as ""
 * rather than null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Parameters for creating a new object.
/// </summary>
public class NewObjectInputDto
{
    [JsonPropertyName("keyAttribute")]
    public string KeyAttribute { get; set; } = string.Empty;

    [JsonPropertyName("typeName")]
    public string TypeName { get; set; } = string.Empty;

    /// <summary>
    /// Left unset, it is sent as false.
    /// </summary>
    [JsonPropertyName("isProject")]
    public bool IsProject { get; set; }
}
