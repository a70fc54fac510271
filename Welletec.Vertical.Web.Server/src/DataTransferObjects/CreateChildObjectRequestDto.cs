namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос создания дочернего объекта
/// </summary>
public class CreateChildObjectRequestDto
{
    /// <summary>
    ///     Идентификатор типа объекта
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }

    /// <summary>
    ///     Наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     Идентификатор типа связи
    /// </summary>
    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    /// <summary>
    ///     Связь, на место которой встает новая
    /// </summary>
    [JsonPropertyName("targetLinkId")]
    public int? TargetLinkId { get; set; }

    /// <summary>
    ///     Фильтр для перенумерации и проверки результата
    /// </summary>
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
