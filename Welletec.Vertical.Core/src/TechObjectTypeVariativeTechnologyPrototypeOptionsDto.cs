using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Опции прототипа вариативной технологии типа объекта
/// </summary>
public class TechObjectTypeVariativeTechnologyPrototypeOptionsDto
{
    /// <summary>
    /// Получает или задает признак возможности создания
    /// </summary>
    [JsonPropertyName("canCreate")]
    public bool CanCreate { get; set; }
}
