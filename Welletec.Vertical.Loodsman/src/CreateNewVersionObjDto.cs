/*
 * Holds the type name, product name, version number, state and two integer settings for creating a
 * new object version, each under a fixed camelCase JSON name.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Parameters for creating a new version of an object.
/// </summary>
public class CreateNewVersionObjDto
{
    /// <summary>
    /// Unset strings here serialize as "" rather than null.
    /// </summary>
    [JsonPropertyName("typeName")]
    public string TypeName { get; set; } = string.Empty;

    [JsonPropertyName("productName")]
    public string ProductName { get; set; } = string.Empty;

    [JsonPropertyName("versionNumber")]
    public string VersionNumber { get; set; } = string.Empty;

    [JsonPropertyName("stateName")]
    public string StateName { get; set; } = string.Empty;

    /// <summary>
    /// Unset ints here and in Group serialize as 0.
    /// </summary>
    [JsonPropertyName("params")]
    public int Params { get; set; }

    [JsonPropertyName("group")]
    public int Group { get; set; }
}
