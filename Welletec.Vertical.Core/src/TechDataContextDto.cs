using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Контекст работы с данными
/// </summary>
public class TechDataContextDto
{
    /// <summary>
    /// Получает или задает идентификатор расслоения
    /// </summary>
    [JsonPropertyName("checkoutId")]
    public int CheckoutId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    /// Получает или задает настройки динамического режима
    /// </summary>
    [JsonPropertyName("dynamicMode")]
    public TechDataDynamicModeSettingsDto DynamicMode { get; set; } = new();
}
