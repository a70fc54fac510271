namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Узел раскрываемой структуры дерева объектов
/// </summary>
public class TechObjectTreeItemRequestDto
{
    /// <summary>
    ///     Идентификатор связи раскрываемого элемента
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Раскрываемые дочерние элементы
    /// </summary>
    [JsonPropertyName("children")]
    public List<TechObjectTreeItemRequestDto> Children { get; set; } = new();
}
