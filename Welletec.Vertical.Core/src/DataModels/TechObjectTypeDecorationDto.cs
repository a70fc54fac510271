using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Оформление типа объекта
/// </summary>
public class TechObjectTypeDecorationDto : TechModelElementDecorationDto
{
    /// <summary>
    /// Получает или задает группы атрибутов
    /// </summary>
    [JsonPropertyName("attributesGroups")]
    public List<TechObjectTypeAttributesGroupDto> AttributesGroups { get; set; } = new();
}
