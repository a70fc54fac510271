using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Список объектов (тип и обозначение) для проверки существования
/// </summary>
public class CheckUniqueNamesInputDto
{
    [JsonPropertyName("objectsData")]
    public List<ObjectData> ObjectsData { get; set; } = new();
}
