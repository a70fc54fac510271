using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Описание действия администрирования.
/// </summary>
public class ActionDto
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
    /// Группа действия; null, если действие не входит в группу.
    /// </summary>
    [JsonPropertyName("group")]
    public ActionGroupDto? Group { get; set; }
}
