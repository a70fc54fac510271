namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос элемента дерева объектов по связи или по объекту
/// </summary>
public class TechObjectsTreeItemRequestDto
{
    /// <summary>
    ///     Колонки в виде "вид:имя" (0 - свойство, 1 - атрибут объекта, 2 - атрибут связи)
    /// </summary>
    [JsonPropertyName("columns")]
    public List<string> Columns { get; set; } = new();

    /// <summary>
    ///     Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int? LinkId { get; set; }

    /// <summary>
    ///     Идентификатор объекта (если связь не задана)
    /// </summary>
    [JsonPropertyName("objectId")]
    public int? ObjectId { get; set; }
}
