using System.Text.Json.Serialization;
using Welletec.ComplexValues;

namespace Welletec.Vertical.Core;

/// <summary>
/// Атрибут объекта
/// </summary>
public class TechObjectAttributeDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор типа атрибута
    /// </summary>
    [JsonPropertyName("attributeTypeId")]
    public int AttributeTypeId { get; set; }

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает тип значения
    /// </summary>
    [JsonPropertyName("valueType")]
    public ComplexValueType ValueType { get; set; }

    /// <summary>
    /// Получает или задает значение
    /// </summary>
    [JsonPropertyName("value")]
    public object? Value { get; set; }

    /// <summary>
    /// Получает или задает отображаемое значение
    /// </summary>
    [JsonPropertyName("displayValue")]
    public string DisplayValue { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает идентификатор во внешней системе
    /// </summary>
    [JsonPropertyName("externalId")]
    public string ExternalId { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак доступа только на чтение
    /// </summary>
    [JsonPropertyName("isReadOnly")]
    public bool IsReadOnly { get; set; }
}
