using System.Text.Json.Serialization;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Состояние действия администрирования и его шаги.
/// </summary>
public class ActionStateDto
{
    /// <summary>
    /// Идентификатор действия.
    /// </summary>
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Имя действия.
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Состояние выполнения действия.
    /// </summary>
    [JsonPropertyName("state")]
    public TechProcessState State { get; set; }

    /// <summary>
    /// Шаги выполнения действия.
    /// </summary>
    [JsonPropertyName("steps")]
    public List<ActionStep> Steps { get; set; } = new();
}
