using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Состояние процесса
/// </summary>
public class TechProcessDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Получает или задает состояние
    /// </summary>
    [JsonPropertyName("state")]
    public TechProcessState State { get; set; }

    /// <summary>
    /// Получает или задает описание состояния
    /// </summary>
    [JsonPropertyName("stateDescription")]
    public string StateDescription { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает записи журнала
    /// </summary>
    [JsonPropertyName("logEntries")]
    public List<LogEntryDto> LogEntries { get; set; } = new();
}
