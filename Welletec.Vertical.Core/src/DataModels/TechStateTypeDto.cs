using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Тип состояния
/// </summary>
public class TechStateTypeDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор во внешней системе
    /// </summary>
    [JsonPropertyName("externalId")]
    public int ExternalId { get; set; }

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает псевдоним для выражений
    /// </summary>
    [JsonPropertyName("alias")]
    public string Alias { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает иконку
    /// </summary>
    [JsonPropertyName("icon")]
    public byte[]? Icon { get; set; }
}
