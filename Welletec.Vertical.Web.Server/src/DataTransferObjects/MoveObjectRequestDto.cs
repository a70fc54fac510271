namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос перемещения объектов
/// </summary>
public class MoveObjectRequestDto
{
    /// <summary>
    ///     Перемещаемые объекты
    /// </summary>
    [JsonPropertyName("objects")]
    public List<MoveObjectItemDto> Objects { get; set; } = new();

    /// <summary>
    ///     Связь, на место которой встают объекты
    /// </summary>
    [JsonPropertyName("targetLinkId")]
    public int? TargetLinkId { get; set; }

    /// <summary>
    ///     Фильтр для перенумерации у нового родителя
    /// </summary>
    [JsonPropertyName("filterTo")]
    public string FilterTo { get; set; } = string.Empty;
}
