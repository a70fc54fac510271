namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос создания варианта технологии
/// </summary>
public class CreateTechnologyVariantRequestDto
{
    /// <summary>
    ///     Идентификатор ДСЕ варианта
    /// </summary>
    [JsonPropertyName("dseId")]
    public int DseId { get; set; }
}
