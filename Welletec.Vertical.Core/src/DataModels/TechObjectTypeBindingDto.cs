using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Привязка типа объекта
/// </summary>
public class TechObjectTypeBindingDto
{
    /// <summary>
    /// Получает или задает тип привязки
    /// </summary>
    [JsonPropertyName("type")]
    public TechObjectTypeBindingType Type { get; set; }

    /// <summary>
    /// Получает или задает тип ассоциации
    /// </summary>
    [JsonPropertyName("associationType")]
    public TechObjectTypeBindingAssociationType AssociationType { get; set; }

    /// <summary>
    /// Получает или задает правила привязки
    /// </summary>
    [JsonPropertyName("rules")]
    public List<TechObjectTypeBindingRuleDto> Rules { get; set; } = new();
}
