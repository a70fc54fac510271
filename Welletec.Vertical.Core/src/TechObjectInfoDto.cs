using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Сведения об объекте
/// </summary>
public class TechObjectInfoDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор типа
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор состояния
    /// </summary>
    [JsonPropertyName("stateId")]
    public int StateId { get; set; }

    /// <summary>
    /// Получает или задает уровень доступа
    /// </summary>
    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }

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
    /// Получает или задает версию
    /// </summary>
    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает действие создания
    /// </summary>
    [JsonPropertyName("creationAction")]
    public TechActionDto CreationAction { get; set; } = new();

    /// <summary>
    /// Получает или задает действие изменения
    /// </summary>
    [JsonPropertyName("modificationAction")]
    public TechActionDto ModificationAction { get; set; } = new();

    /// <summary>
    /// Получает или задает действие взятия в расслоение
    /// </summary>
    [JsonPropertyName("checkoutAction")]
    public TechActionDto CheckoutAction { get; set; } = new();
}
