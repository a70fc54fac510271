using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Пользователь организационной структуры; SsoGuid here is a Guid, unlike PostDto and UnitDto.
/// </summary>
public class UserDto
{
    /// <summary>
    /// Идентификатор пользователя
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Идентификатор пользователя в службе единого входа
    /// </summary>
    [JsonPropertyName("ssoGuid")]
    public Guid SsoGuid { get; set; }
}
