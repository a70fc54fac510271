using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Входные параметры метода GetSpecInfoForMainByTypeIdAndKeyAttr
/// </summary>
public class GetSpecInfoForMainByTypeIdAndKeyAttrInputDto
{
    /// <summary>
    /// Потребитель
    /// </summary>
    [JsonPropertyName("consumer")]
    public string Consumer { get; set; } = string.Empty;

    /// <summary>
    /// Перечень типов и ключевых атрибутов объектов
    /// </summary>
    [JsonPropertyName("mains")]
    public ICollection<TypeIdAndKeyAttribute> Mains { get; set; } = new List<TypeIdAndKeyAttribute>();
}
