namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос восстановления объекта в варианте технологии
/// </summary>
public class RestoreObjectRequestDto
{
    /// <summary>
    ///     Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Восстановить только сам объект, без содержимого
    /// </summary>
    [JsonPropertyName("isRestoreSingleObject")]
    public bool IsRestoreSingleObject { get; set; }
}
