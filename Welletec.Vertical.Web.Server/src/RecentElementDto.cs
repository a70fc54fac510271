namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Элемент списка недавно открытых объектов
/// </summary>
public class RecentElementDto
{
    /// <summary>
    ///     Отображаемое имя
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    ///     Расположение элемента
    /// </summary>
    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;

    /// <summary>
    ///     Миниатюра
    /// </summary>
    [JsonPropertyName("thumbnail")]
    public string Thumbnail { get; set; } = string.Empty;

    /// <summary>
    ///     Признак закреплённого элемента
    /// </summary>
    [JsonPropertyName("isPinned")]
    public bool IsPinned { get; set; }

    /// <summary>
    ///     Дополнительные данные клиента
    /// </summary>
    [JsonPropertyName("customData")]
    public Dictionary<string, string> CustomData { get; set; } = new();
}
