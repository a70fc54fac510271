using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Параметры нумератора
/// </summary>
public class TechNumeratorParametersDto
{
    /// <summary>
    /// Получает или задает идентификатор атрибута
    /// </summary>
    [JsonPropertyName("attributeId")]
    public int AttributeId { get; set; }

    /// <summary>
    /// Получает или задает идентификаторы типов связей
    /// </summary>
    [JsonPropertyName("linkTypesIds")]
    public List<int> LinkTypesIds { get; set; } = new();

    /// <summary>
    /// Получает или задает идентификаторы классов документов связей
    /// </summary>
    [JsonPropertyName("childrenIds")]
    public List<int> ChildrenIds { get; set; } = new();
}
