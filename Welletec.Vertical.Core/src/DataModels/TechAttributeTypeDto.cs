using System.Text.Json.Serialization;
using Welletec.ComplexValues;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Тип атрибута
/// </summary>
public class TechAttributeTypeDto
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
    /// Получает или задает псевдоним для выражений
    /// </summary>
    [JsonPropertyName("alias")]
    public string Alias { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак системного типа атрибута
    /// </summary>
    [JsonPropertyName("isSystem")]
    public bool IsSystem { get; set; }

    /// <summary>
    /// Получает или задает тип значения
    /// </summary>
    [JsonPropertyName("valueType")]
    public ComplexValueType ValueType { get; set; }

    /// <summary>
    /// Получает или задает ограничения во время редактирования
    /// </summary>
    [JsonPropertyName("restrictions")]
    public TechAttributeRestrictionsDto Restrictions { get; set; } = new();
}
