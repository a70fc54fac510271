using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Параметр, влияющий на выбор версии ГО (List_loodsVersionSelEffAttrValue)
/// </summary>
public class GetVersionEffAttrValuesOutputDto
{
    /// <summary>
    /// Идентификатор параметра выбора версии ГО
    /// </summary>
    [JsonPropertyName("effId")]
    public int EffId { get; set; }
    /// <summary>
    /// Тип карточки классификатора выбора версии ГО
    /// </summary>
    [JsonPropertyName("effTypeId")]
    public int EffTypeId { get; set; }
    /// <summary>
    /// Имя типа карточки классификатора выбора версии ГО
    /// </summary>
    [JsonPropertyName("effTypeName")]
    public string EffTypeName { get; set; }
    /// <summary>
    /// Идентификатор атрибута из карточки классификатора
    /// </summary>
    [JsonPropertyName("attrId")]
    public int AttrId { get; set; }
    /// <summary>
    /// Напаменование атрибута из карточки классификатора
    /// </summary>
    [JsonPropertyName("attrName")]
    public string AttrName { get; set; }
    /// <summary>
    /// Тип атрибута из карточки классификатора
    /// </summary>
    [JsonPropertyName("attrType")]
    public int? AttrType { get; set; }
    /// <summary>
    /// Значение атрибута из карточки классификатора
    /// </summary>
    [JsonPropertyName("attrValue")]
    public string AttrValue { get; set; }
}
