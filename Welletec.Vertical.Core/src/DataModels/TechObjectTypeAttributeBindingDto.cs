using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Привязка атрибута типа объекта
/// </summary>
public class TechObjectTypeAttributeBindingDto
{
    /// <summary>
    /// Получает или задает тип привязки
    /// </summary>
    [JsonPropertyName("type")]
    public TechAttributeTypeBindingType Type { get; set; }
}
