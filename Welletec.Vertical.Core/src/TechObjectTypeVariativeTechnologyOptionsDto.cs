using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Вариативные опции технологии типа объекта
/// </summary>
public class TechObjectTypeVariativeTechnologyOptionsDto
{
    /// <summary>
    /// Получает или задает опции прототипа
    /// </summary>
    [JsonPropertyName("prototype")]
    public TechObjectTypeVariativeTechnologyPrototypeOptionsDto Prototype { get; set; } = new();

    /// <summary>
    /// Получает или задает опции варианта
    /// </summary>
    [JsonPropertyName("variant")]
    public TechObjectTypeVariativeTechnologyVariantOptionsDto Variant { get; set; } = new();
}
