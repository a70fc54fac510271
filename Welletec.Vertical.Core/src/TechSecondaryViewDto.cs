using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Вторичное представление
/// </summary>
public class TechSecondaryViewDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор родителя
    /// </summary>
    [JsonPropertyName("parentId")]
    public int? ParentId { get; set; }

    /// <summary>
    /// Получает или задает номер
    /// </summary>
    [JsonPropertyName("number")]
    public string Number { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает идентификатор создателя
    /// </summary>
    [JsonPropertyName("creatorId")]
    public int CreatorId { get; set; }

    /// <summary>
    /// Получает или задает имя создателя
    /// </summary>
    [JsonPropertyName("creatorName")]
    public string CreatorName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает дату создания
    /// </summary>
    [JsonPropertyName("creationDate")]
    public DateTimeOffset CreationDate { get; set; }

    /// <summary>
    /// Получает или задает расширение файла
    /// </summary>
    [JsonPropertyName("fileExtension")]
    public string FileExtension { get; set; } = string.Empty;
}
