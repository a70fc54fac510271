using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Элемент дерева модели объекта
/// </summary>
public class TechObjectsTreeModelItemDto
{
    /// <summary>
    /// Получает или задает фильтр
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает дочерние элементы дерева
    /// </summary>
    [JsonPropertyName("items")]
    public List<TechObjectsTreeModelItemDto> Items { get; set; } = new();
}
