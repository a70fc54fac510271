using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Тип связи между типами объектов
/// </summary>
public class TechObjectsTypesLinkDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор тип, из которого идет связь
    /// </summary>
    [JsonPropertyName("objectTypeId1")]
    public int ObjectTypeId1 { get; set; }

    /// <summary>
    /// Получает или задает идентификатор тип, в который идет связь
    /// </summary>
    [JsonPropertyName("objectTypeId2")]
    public int ObjectTypeId2 { get; set; }

    /// <summary>
    /// Получает или задает идентификатор типа связи
    /// </summary>
    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    /// <summary>
    /// Получает или задает направление связи
    /// </summary>
    [JsonPropertyName("direction")]
    public TechObjectsTypesLinkDirection Direction { get; set; }

    /// <summary>
    /// Получает или задает признак того, что связь количественная
    /// </summary>
    [JsonPropertyName("isQuantity")]
    public bool IsQuantity { get; set; }

    /// <summary>
    /// Получает или задает признак того, что связь структурная
    /// </summary>
    [JsonPropertyName("isStructural")]
    public bool IsStructural { get; set; }

    /// <summary>
    /// Получает или задает признак того, что связь имеет порядок
    /// </summary>
    [JsonPropertyName("isOrdered")]
    public bool IsOrdered { get; set; }

    /// <summary>
    /// Получает или задает оформление
    /// </summary>
    [JsonPropertyName("decoration")]
    public TechModelElementDecorationDto? Decoration { get; set; }

    /// <summary>
    /// Получает или задает атрибуты
    /// </summary>
    [JsonPropertyName("attributes")]
    public List<TechObjectsTypesLinkAttributeDto> Attributes { get; set; } = new();

    /// <summary>
    /// Получает или задает маркеры
    /// </summary>
    [JsonPropertyName("markers")]
    public List<TechMarkerDto> Markers { get; set; } = new();
}
