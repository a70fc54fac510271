using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Сведения о пользователе
/// </summary>
public class TechUserInfoDto
{
    /// <summary>
    /// Получает или задает роли
    /// </summary>
    [JsonPropertyName("roles")]
    public List<string> Roles { get; set; } = new();
}
