using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web;

/// <summary>
/// Модель представления
/// </summary>
public class PresentationModelDto
{
    /// <summary>
    /// Идентификатор модели
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// Имя модели
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Отображаемое имя модели
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Описание модели
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Системная модель
    /// </summary>
    [JsonPropertyName("isSystem")]
    public bool IsSystem { get; set; }

    /// <summary>
    /// Модель видима пользователю
    /// </summary>
    [JsonPropertyName("isVisible")]
    public bool IsVisible { get; set; } = true;

    /// <summary>
    /// Элементы модели первого уровня
    /// </summary>
    [JsonPropertyName("items")]
    public List<PresentationModelItemDto> Items { get; set; } = new List<PresentationModelItemDto>();
}
