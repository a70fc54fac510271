using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web;

/// <summary>
/// Элемент модели представления: фильтр связей уровня и модели вложенных уровней
/// </summary>
public class PresentationModelItemDto
{
    /// <summary>
    /// Фильтр связей
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;

    /// <summary>
    /// Элементы модели следующего уровня
    /// </summary>
    [JsonPropertyName("items")]
    public List<PresentationModelItemDto> Items { get; set; } = new List<PresentationModelItemDto>();
}
