using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Type and key attribute of an object
/// </summary>
public class TypeIdAndKeyAttribute
{
    /// <summary>
    /// Type id
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }

    /// <summary>
    /// Key attribute
    /// </summary>
    [JsonPropertyName("keyAttribute")]
    public string KeyAttribute { get; set; } = string.Empty;
}
