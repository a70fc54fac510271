using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Действие пользователя
/// </summary>
public class TechActionDto
{
    /// <summary>
    /// Получает или задает имя автора
    /// </summary>
    [JsonPropertyName("authorName")]
    public string AuthorName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает полное имя автора
    /// </summary>
    [JsonPropertyName("authorFullName")]
    public string AuthorFullName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает дату
    /// </summary>
    [JsonPropertyName("date")]
    public DateTime? Date { get; set; }
}
