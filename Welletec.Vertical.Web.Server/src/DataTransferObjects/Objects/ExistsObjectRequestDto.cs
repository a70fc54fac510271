namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Запрос проверки возможности создать объект
/// </summary>
public class ExistsObjectRequestDto
{
    /// <summary>
    ///     Идентификатор типа
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }

    /// <summary>
    ///     Наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
