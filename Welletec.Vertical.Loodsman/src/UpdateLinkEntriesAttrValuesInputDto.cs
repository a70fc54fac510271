using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;
/// <summary>
/// Описание параметров метода UpdateLinkEntriesAttrValues
/// </summary>
public class UpdateLinkEntriesAttrValuesInputDto
{
    /// <summary>
    /// Идентификатор элемента структуры
    /// </summary>
    [JsonPropertyName("linkEntryId")]
    public int LinkEntryId { get; set; }

    /// <summary>
    /// Идентификатор единицы измерения
    /// </summary>
    [JsonPropertyName("unitGuid")]
    public string UnitGuid { get; set; } = string.Empty;

    /// <summary>
    /// Имя атрибута
    /// </summary>
    [JsonPropertyName("attributeName")]
    public string AttributeName { get; set; } = string.Empty;

    /// <summary>
    /// Новое (присваиваемое) значение
    /// </summary>
    [JsonPropertyName("attributeValue")]
    public string AttributeValue { get; set; } = string.Empty;
}
