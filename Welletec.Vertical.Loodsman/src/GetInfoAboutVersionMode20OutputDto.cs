/*
 * Holds one change variant of an object version as returned in mode 20: the change group and
 * variant, a link with its parent and type, and the linked version's own properties.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Вариант изменения версии объекта (режим 20)
/// </summary>
public class GetInfoAboutVersionMode20OutputDto
{
    [JsonPropertyName("idGroupChange")]
    public int IdGroupChange { get; set; }

    [JsonPropertyName("groupChangeName")]
    public string GroupChangeName { get; set; } = string.Empty;

    [JsonPropertyName("groupChangeType")]
    public int GroupChangeType { get; set; }

    /// <summary>
    /// Kept as int, not bool, so the JSON value must be a number; a true or false value would fail
    /// to deserialize.
    /// </summary>
    [JsonPropertyName("groupInCurrentConf")]
    public int GroupInCurrentConf { get; set; }

    [JsonPropertyName("idVariant")]
    public int IdVariant { get; set; }

    [JsonPropertyName("variantName")]
    public string VariantName { get; set; } = string.Empty;

    [JsonPropertyName("basic")]
    public int Basic { get; set; }

    [JsonPropertyName("variantInCurrentConf")]
    public int VariantInCurrentConf { get; set; }

    /// <summary>
    /// The integer fields from here on stay 0 when their key is absent, so 0 cannot be told apart
    /// from a missing value.
    /// </summary>
    [JsonPropertyName("idLink")]
    public int IdLink { get; set; }

    [JsonPropertyName("idParent")]
    public int IdParent { get; set; }

    [JsonPropertyName("linkType")]
    public string LinkType { get; set; } = string.Empty;

    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }

    [JsonPropertyName("idType")]
    public int IdType { get; set; }

    [JsonPropertyName("idState")]
    public int IdState { get; set; }

    /// <summary>
    /// Product, Version and LinkType default to empty strings rather than null.
    /// </summary>
    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("idLock")]
    public int IdLock { get; set; }

    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }
}
