using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Вариативные опции технологии атрибута
/// </summary>
public class TechObjectTypeAttributeVariativeTechnologyOptionsDto
{
    /// <summary>
    /// Получает или задает опции прототипа
    /// </summary>
    [JsonPropertyName("prototype")]
    public TechObjectTypeAttributeVariativeTechnologyPrototypeOptionsDto Prototype { get; set; } = new();

    /// <summary>
    /// Получает или задает опции варианта
    /// </summary>
    [JsonPropertyName("variant")]
    public TechObjectTypeAttributeVariativeTechnologyVariantOptionsDto Variant { get; set; } = new();
}
