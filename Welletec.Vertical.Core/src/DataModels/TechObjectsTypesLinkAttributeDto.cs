using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Атрибут типа связи между типами объектов
/// </summary>
public class TechObjectsTypesLinkAttributeDto
{
    /// <summary>
    /// Получает или задает идентификатор типа атрибута
    /// </summary>
    [JsonPropertyName("attributeTypeId")]
    public int AttributeTypeId { get; set; }

    /// <summary>
    /// Получает или задает признак обязательности значения
    /// </summary>
    [JsonPropertyName("isValueRequired")]
    public bool IsValueRequired { get; set; }

    /// <summary>
    /// Получает или задает признак системного атрибута
    /// </summary>
    [JsonPropertyName("isSystem")]
    public bool IsSystem { get; set; }

    /// <summary>
    /// Получает или задает привязку
    /// </summary>
    [JsonPropertyName("binding")]
    public TechObjectsTypesLinkAttributeBindingDto Binding { get; set; } = new();

    /// <summary>
    /// Получает или задает ограничения во время редактирования
    /// </summary>
    [JsonPropertyName("restrictions")]
    public TechAttributeRestrictionsDto Restrictions { get; set; } = new();

    /// <summary>
    /// Получает или задает маркеры
    /// </summary>
    [JsonPropertyName("markers")]
    public List<TechMarkerDto> Markers { get; set; } = new();

    /// <summary>
    /// Получает или задает вариативные опции технологии
    /// </summary>
    [JsonPropertyName("variativeTechnologyOptions")]
    public TechObjectTypeAttributeVariativeTechnologyOptionsDto VariativeTechnologyOptions { get; set; } = new();

    /// <summary>
    /// Получает или задает разрешения на действия над информацией
    /// </summary>
    [JsonPropertyName("permissions")]
    public TechPermissionsSetDto Permissions { get; set; } = new();
}
