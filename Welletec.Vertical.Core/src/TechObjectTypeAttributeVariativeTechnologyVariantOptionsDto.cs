using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Опции варианта вариативной технологии атрибута
/// </summary>
public class TechObjectTypeAttributeVariativeTechnologyVariantOptionsDto
{
    /// <summary>
    /// Получает или задает признак возможности изменения
    /// </summary>
    [JsonPropertyName("canChange")]
    public bool CanChange { get; set; }
}
