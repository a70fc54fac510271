using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Должность организационной структуры
/// </summary>
public class PostDto
{
    /// <summary>
    /// Идентификатор должности
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Идентификатор должности в службе единого входа
    /// </summary>
    [JsonPropertyName("ssoGuid")]
    public string SsoGuid { get; set; } = string.Empty;
}
