using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Опции варианта вариативной технологии типа объекта
/// </summary>
public class TechObjectTypeVariativeTechnologyVariantOptionsDto
{
    /// <summary>
    /// Получает или задает признак возможности создания
    /// </summary>
    [JsonPropertyName("canCreate")]
    public bool CanCreate { get; set; }

    /// <summary>
    /// Получает или задает признак возможности изменения
    /// </summary>
    [JsonPropertyName("canChange")]
    public bool CanChange { get; set; }

    /// <summary>
    /// Получает или задает признак возможности изменения источника
    /// </summary>
    [JsonPropertyName("canChangeSource")]
    public bool CanChangeSource { get; set; }
}
