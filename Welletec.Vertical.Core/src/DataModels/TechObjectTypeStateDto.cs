using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Тип объекта с учетом типа состояния
/// </summary>
public class TechObjectTypeStateDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор типа объекта
    /// </summary>
    [JsonPropertyName("objectTypeId")]
    public int ObjectTypeId { get; set; }

    /// <summary>
    /// Получает или задает идентификатор типа состояния
    /// </summary>
    [JsonPropertyName("stateTypeId")]
    public int StateTypeId { get; set; }

    /// <summary>
    /// Получает или задает разрешения на действия над информацией
    /// </summary>
    [JsonPropertyName("permissions")]
    public TechPermissionsSetDto Permissions { get; set; } = new();
}
