namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Конфигурация дерева-таблицы
/// </summary>
public class TreeConfigurationDto
{
    /// <summary>
    ///     Идентификатор конфигурации
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    ///     Имя конфигурации
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     Отображаемое имя конфигурации
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    ///     Колонки дерева-таблицы
    /// </summary>
    [JsonPropertyName("columns")]
    public List<TreeConfigurationColumnDto> Columns { get; set; } = new();

    /// <summary>
    ///     Права доступа к конфигурации
    /// </summary>
    [JsonPropertyName("permissions")]
    public TechPermissionsSetDto Permissions { get; set; } = new();
}
