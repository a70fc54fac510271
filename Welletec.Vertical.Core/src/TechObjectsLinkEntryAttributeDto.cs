using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Атрибут экземпляра состава связи
/// </summary>
public class TechObjectsLinkEntryAttributeDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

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
}
