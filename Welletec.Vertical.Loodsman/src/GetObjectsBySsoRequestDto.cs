using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Запрос объектов организационной структуры по идентификаторам службы единого входа
/// </summary>
public class GetObjectsBySsoRequestDto
{
    /// <summary>
    /// Идентификаторы в службе единого входа
    /// </summary>
    [JsonPropertyName("ssoGuids")]
    public List<string> SsoGuids { get; set; } = new();
}
