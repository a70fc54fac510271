using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Константа
/// </summary>
public class TechConstantDto
{
    /// <summary>
    /// Получает или задает наименование группы
    /// </summary>
    [JsonPropertyName("groupName")]
    public string GroupName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает отображаемое наименование
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает описание
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает значение
    /// </summary>
    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;
}
