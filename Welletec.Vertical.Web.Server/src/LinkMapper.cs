namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Преобразование связей в DTO.
/// </summary>
internal static class LinkMapper
{
    /// <summary>
    /// DTO связи.
    /// </summary>
    public static TechObjectsLinkDto Map(ITechObjectsLink link) => link.ToDto();

    /// <summary>
    /// DTO связи элемента дерева.
    /// </summary>
    public static TechObjectsLinkDto Map(TechObjectsTreeItemDto item) => item.Link;
}
