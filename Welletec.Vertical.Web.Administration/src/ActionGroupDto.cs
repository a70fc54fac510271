using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Описание группы действий администрирования.
/// </summary>
public class ActionGroupDto
{
    /// <summary>
    /// Идентификатор группы.
    /// </summary>
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Имя группы.
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
