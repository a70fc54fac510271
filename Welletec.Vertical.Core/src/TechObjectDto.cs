using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Объект
/// </summary>
public class TechObjectDto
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
    /// Получает или задает идентификатор расслоения
    /// </summary>
    [JsonPropertyName("checkoutId")]
    public int CheckoutId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор семейства версий
    /// </summary>
    [JsonPropertyName("familyId")]
    public int FamilyId { get; set; }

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
    /// Получает или задает идентификатор во внешней системе
    /// </summary>
    [JsonPropertyName("externalId")]
    public string ExternalId { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает версию
    /// </summary>
    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает признак доступа только на чтение
    /// </summary>
    [JsonPropertyName("isReadOnly")]
    public bool IsReadOnly { get; set; }

    /// <summary>
    /// Получает или задает состояние относительно шаблона
    /// </summary>
    [JsonPropertyName("templatedState")]
    public int TemplatedState { get; set; }
}
