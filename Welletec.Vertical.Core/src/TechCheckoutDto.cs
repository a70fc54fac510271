using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Расслоение
/// </summary>
public class TechCheckoutDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает описание
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает дату создания
    /// </summary>
    [JsonPropertyName("creationDate")]
    public DateTime CreationDate { get; set; }

    /// <summary>
    /// Получает или задает идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }
}
