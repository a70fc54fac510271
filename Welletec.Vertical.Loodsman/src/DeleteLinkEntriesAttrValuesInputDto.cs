using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Описание входного параметра метода DeleteLinkEntriesAttrValues
/// </summary>
public class DeleteLinkEntriesAttrValuesInputDto
{
    /// <summary>
    /// Идентификатор составного элемента структуры
    /// </summary>
    [JsonPropertyName("linkEntryId")]
    public int LinkEntryId { get; set; }
    /// <summary>
    /// Имя атрибута
    /// </summary>
    [JsonPropertyName("attributeName")]
    public string AttributeName { get; set; } = string.Empty;
}
