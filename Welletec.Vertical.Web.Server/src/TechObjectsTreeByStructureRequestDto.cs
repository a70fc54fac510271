namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос дерева объектов, раскрытого по заданной структуре
/// </summary>
public class TechObjectsTreeByStructureRequestDto : TechObjectsTreeRequestDto
{
    /// <summary>
    ///     Раскрываемая структура
    /// </summary>
    [JsonPropertyName("expandItems")]
    public TechObjectTreeItemRequestDto ExpandItems { get; set; } = new();
}
