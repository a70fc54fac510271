namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Связь, измененная в варианте технологии
/// </summary>
public class ChangeObjectInTechnologyVariantResponseDto
{
    /// <summary>
    ///     Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Идентификатор объекта связи
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }
}
