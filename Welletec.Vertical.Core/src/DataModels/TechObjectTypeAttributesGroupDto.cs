using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Группа атрибутов типа объекта
/// </summary>
public class TechObjectTypeAttributesGroupDto
{
    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает элементы группы в виде "источник:идентификатор типа атрибута"
    /// </summary>
    [JsonPropertyName("items")]
    public List<string> Items { get; set; } = new();
}
