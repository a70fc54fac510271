using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Связь объектов
/// </summary>
public class TechObjectsLinkDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор объекта, из которого идет связь
    /// </summary>
    [JsonPropertyName("objectId1")]
    public int ObjectId1 { get; set; }

    /// <summary>
    /// Получает или задает идентификатор объекта, в который идет связь
    /// </summary>
    [JsonPropertyName("objectId2")]
    public int ObjectId2 { get; set; }

    /// <summary>
    /// Получает или задает идентификатор типа связи
    /// </summary>
    [JsonPropertyName("objectsTypesLinkId")]
    public int ObjectsTypesLinkId { get; set; }

    /// <summary>
    /// Получает или задает признак внешней связи
    /// </summary>
    [JsonPropertyName("isExternal")]
    public bool IsExternal { get; set; }

    /// <summary>
    /// Получает или задает порядковый номер
    /// </summary>
    [JsonPropertyName("order")]
    public int? Order { get; set; }

    /// <summary>
    /// Получает или задает экземпляр состава связи
    /// </summary>
    [JsonPropertyName("entry")]
    public TechObjectsLinkEntryDto? Entry { get; set; }
}
