namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос копирования объектов
/// </summary>
public class CopyObjectsRequestDto
{
    /// <summary>
    ///     Копируемые объекты
    /// </summary>
    [JsonPropertyName("objects")]
    public List<CopyObjectItemDto> Objects { get; set; } = new();

    /// <summary>
    ///     Связь, на место которой встают копии
    /// </summary>
    [JsonPropertyName("targetLinkId")]
    public int? TargetLinkId { get; set; }

    /// <summary>
    ///     Фильтр для перенумерации
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
