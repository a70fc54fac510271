namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос дерева объектов
/// </summary>
public class TechObjectsTreeRequestDto
{
    /// <summary>
    ///     Колонки в виде "вид:имя"
    /// </summary>
    [JsonPropertyName("columns")]
    public List<string> Columns { get; set; } = new();

    /// <summary>
    ///     Идентификатор корневого объекта
    /// </summary>
    [JsonPropertyName("rootObjectId")]
    public int RootObjectId { get; set; }

    /// <summary>
    ///     Имя модели представления
    /// </summary>
    [JsonPropertyName("presentationModelName")]
    public string? PresentationModelName { get; set; }

    /// <summary>
    ///     Разворачивать входы связей
    /// </summary>
    [JsonPropertyName("isLinkEntriesRequired")]
    public bool IsLinkEntriesRequired { get; set; }
}
