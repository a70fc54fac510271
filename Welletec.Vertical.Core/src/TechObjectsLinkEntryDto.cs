using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Экземпляр состава связи объектов
/// </summary>
public class TechObjectsLinkEntryDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает вид экземпляра
    /// </summary>
    [JsonPropertyName("type")]
    public TechObjectsLinkEntryType Type { get; set; }

    /// <summary>
    /// Получает или задает ключ
    /// </summary>
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает ключ семейства
    /// </summary>
    [JsonPropertyName("familyKey")]
    public string FamilyKey { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает ключ в САПР
    /// </summary>
    [JsonPropertyName("cadKey")]
    public string CadKey { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает размещение в САПР
    /// </summary>
    [JsonPropertyName("cadPlacement")]
    public string CadPlacement { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает минимальное количество
    /// </summary>
    [JsonPropertyName("minQuantity")]
    public double MinQuantity { get; set; }

    /// <summary>
    /// Получает или задает максимальное количество
    /// </summary>
    [JsonPropertyName("maxQuantity")]
    public double MaxQuantity { get; set; }
}
