namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос добавления дочерних объектов, привязанных к объектам внешней системы
/// </summary>
public class AddChildPolynomBindedObjectRequestDto
{
    /// <summary>
    ///     Идентификатор типа связи
    /// </summary>
    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    /// <summary>
    ///     Добавляемые объекты
    /// </summary>
    [JsonPropertyName("objects")]
    public List<AddChildPolynomBindedObjectDto> Objects { get; set; } = new();

    /// <summary>
    ///     Фильтр для перенумерации
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
