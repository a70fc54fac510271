namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос перенумерации дочерних объектов
/// </summary>
public class RenumerateChildObjectsRequestDto
{
    /// <summary>
    ///     Идентификатор нумератора (нет - подходящие типу объекта)
    /// </summary>
    [JsonPropertyName("numeratorId")]
    public int? NumeratorId { get; set; }

    /// <summary>
    ///     Фильтр сортировки связей
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
