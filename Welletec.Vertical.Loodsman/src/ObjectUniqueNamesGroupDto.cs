using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Найденные версии объекта с заданными типом и обозначением
/// </summary>
public class ObjectUniqueNamesGroupDto
{
    [JsonPropertyName("typeName")]
    public string TypeName { get; set; } = string.Empty;

    [JsonPropertyName("productName")]
    public string ProductName { get; set; } = string.Empty;

    /// <summary>
    /// Пусто, если такого объекта нет
    /// </summary>
    [JsonPropertyName("objectVersions")]
    public List<CheckUniqueNameOutputDto> ObjectVersions { get; set; } = new();
}
