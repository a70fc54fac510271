namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос удаления объекта
/// </summary>
public class DeleteObjectRequestDto
{
    /// <summary>
    ///     Идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    ///     Идентификатор связи с родителем (нет у самостоятельного объекта)
    /// </summary>
    [JsonPropertyName("linkId")]
    public int? LinkId { get; set; }

    /// <summary>
    ///     Идентификатор родительского объекта
    /// </summary>
    [JsonPropertyName("parentId")]
    public int? ParentId { get; set; }

    /// <summary>
    ///     Фильтр для перенумерации дочерних объектов родителя
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
