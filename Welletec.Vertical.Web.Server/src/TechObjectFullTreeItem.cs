namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Дерево объектов ТД вместе со связями, вошедшими в него.
/// </summary>
internal class TechObjectFullTreeItem
{
    /// <summary>
    /// Корневой элемент дерева.
    /// </summary>
    public TechObjectsTreeItemDto TreeItem { get; set; }

    /// <summary>
    /// Связи элементов дерева.
    /// </summary>
    public List<TechObjectsFilterLink> Links { get; set; } = [];
}
