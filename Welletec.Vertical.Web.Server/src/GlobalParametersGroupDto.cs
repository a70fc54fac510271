namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Группа глобальных параметров
/// </summary>
public class GlobalParametersGroupDto
{
    /// <summary>
    ///     Имя группы
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     Отображаемое имя группы
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    ///     Параметры группы (JSON-текст)
    /// </summary>
    [JsonPropertyName("parameters")]
    public string Parameters { get; set; } = string.Empty;
}
