namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Запрос создания самостоятельного объекта
/// </summary>
public class CreateObjectRequestDto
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
