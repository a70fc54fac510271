using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Право субъекта на версию объекта
/// </summary>
public class GetInfoAboutVersionsPrivileges2OutputDto
{
    /// <summary>
    /// Тип субъекта: 0 - пользователь, 1 - должность, 2 - подразделение
    /// </summary>
    [JsonPropertyName("type")]
    public int Type { get; set; }

    /// <summary>
    /// Идентификатор субъекта
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Режим доступа
    /// </summary>
    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }
}
