using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Привязка атрибута типа связи между типами объектов
/// </summary>
public class TechObjectsTypesLinkAttributeBindingDto
{
    /// <summary>
    /// Получает или задает тип привязки
    /// </summary>
    [JsonPropertyName("type")]
    public TechAttributeTypeBindingType Type { get; set; }
}
