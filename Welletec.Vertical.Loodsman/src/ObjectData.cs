/*
 * Maps the productName and typeName JSON fields; a field absent from the JSON keeps its
 * empty-string default rather than null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Тип и обозначение объекта
/// </summary>
public class ObjectData
{
    [JsonPropertyName("productName")]
    public string ProductName { get; set; } = string.Empty;

    [JsonPropertyName("typeName")]
    public string TypeName { get; set; } = string.Empty;
}
