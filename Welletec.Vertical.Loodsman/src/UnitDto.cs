using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Подразделение организационной структуры
/// </summary>
public class UnitDto
{
    /// <summary>
    /// Идентификатор подразделения
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Идентификатор подразделения в службе единого входа
    /// </summary>
    [JsonPropertyName("ssoGuid")]
    public string SsoGuid { get; set; } = string.Empty;
}
