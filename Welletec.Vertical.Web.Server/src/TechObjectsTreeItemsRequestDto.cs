namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос дочерних элементов дерева объектов
/// </summary>
public class TechObjectsTreeItemsRequestDto
{
    /// <summary>
    ///     Колонки в виде "вид:имя"
    /// </summary>
    [JsonPropertyName("columns")]
    public List<string> Columns { get; set; } = new();

    /// <summary>
    ///     Идентификатор родительского объекта
    /// </summary>
    [JsonPropertyName("parentObjectId")]
    public int ParentObjectId { get; set; }

    /// <summary>
    ///     Фильтры связей через ';'
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;

    /// <summary>
    ///     Разворачивать входы связей
    /// </summary>
    [JsonPropertyName("isLinkEntriesRequired")]
    public bool IsLinkEntriesRequired { get; set; }
}
