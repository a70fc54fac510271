namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос на проверку объекта модели и его содержимого
/// </summary>
public class VerifyObjectRequestDto
{
    /// <summary>
    ///     Линк, за которым закреплен объект, который требуется проверить
    /// </summary>
    [JsonPropertyName("linkId")]
    public int? LinkId { get; set; }

    /// <summary>
    ///     Имя модели представления
    /// </summary>
    [JsonPropertyName("presentationModelName")]
    public string? PresentationModelName { get; set; }

    /// <summary>
    ///     Проверка включая дочерние объекты
    /// </summary>
    [JsonPropertyName("withChildren")]
    public bool WithChildren { get; set; } = false;

    /// <summary>
    ///     Дерево проверяемых объектов (если не задано, проверяются объекты связей объекта)
    /// </summary>
    [JsonPropertyName("model")]
    public TechObjectsTreeItemDto? Model { get; set; }
}
