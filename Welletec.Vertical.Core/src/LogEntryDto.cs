using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Запись журнала
/// </summary>
public class LogEntryDto
{
    /// <summary>
    /// Получает или задает уровень
    /// </summary>
    [JsonPropertyName("level")]
    public LogEntryLevel Level { get; set; }

    /// <summary>
    /// Получает или задает сообщение
    /// </summary>
    [JsonPropertyName("message")]
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает описание
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает время
    /// </summary>
    [JsonPropertyName("time")]
    public DateTime Time { get; set; }
}
