namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос отвязки технологии от шаблона
/// </summary>
public class UnlinkFromTemplateRequestDto
{
    /// <summary>
    ///     Удалить операции, созданные по шаблону
    /// </summary>
    [JsonPropertyName("deleteObjects")]
    public bool DeleteObjects { get; set; }
}
