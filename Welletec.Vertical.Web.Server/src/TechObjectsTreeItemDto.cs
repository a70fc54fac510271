namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Элемент дерева объектов
/// </summary>
public class TechObjectsTreeItemDto
{
    /// <summary>
    ///     Объект элемента
    /// </summary>
    [JsonPropertyName("sourceObject")]
    public TechObjectDto SourceObject { get; set; }

    /// <summary>
    ///     Связь, за которой закреплен объект (нет у корневого элемента)
    /// </summary>
    [JsonPropertyName("link")]
    public TechObjectsLinkDto? Link { get; set; }

    /// <summary>
    ///     Фильтр, по которому отобран элемент
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;

    /// <summary>
    ///     Порядковый номер связи
    /// </summary>
    [JsonPropertyName("order")]
    public int? Order { get; set; }

    /// <summary>
    ///     Значения запрошенных колонок, в порядке запроса
    /// </summary>
    [JsonPropertyName("columns")]
    public List<string> Columns { get; set; } = new();

    /// <summary>
    ///     Идентификаторы входов связи
    /// </summary>
    [JsonPropertyName("entriesIds")]
    public List<int> EntriesIds { get; set; } = new();

    /// <summary>
    ///     Идентификаторы назначенных технологий
    /// </summary>
    [JsonPropertyName("assignedTechnologies")]
    public List<int> AssignedTechnologies { get; set; } = new();

    /// <summary>
    ///     Идентификаторы назначенных операций
    /// </summary>
    [JsonPropertyName("assignedOperations")]
    public List<int> AssignedOperations { get; set; } = new();

    /// <summary>
    ///     Состояние объекта в динамическом режиме
    /// </summary>
    [JsonPropertyName("dynamicStatus")]
    public TechObjectDynamicStatusDto? DynamicStatus { get; set; }

    /// <summary>
    ///     Дочерние элементы
    /// </summary>
    [JsonPropertyName("items")]
    public List<TechObjectsTreeItemDto>? Items { get; set; }
}
