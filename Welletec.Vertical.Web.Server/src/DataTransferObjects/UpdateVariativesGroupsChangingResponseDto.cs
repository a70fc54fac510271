namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Ошибки изменения вариантов групп изменений в варианте
/// </summary>
public class UpdateVariativesGroupsChangingResponseDto
{
    /// <summary>
    ///     Идентификатор варианта
    /// </summary>
    [JsonPropertyName("variantId")]
    public int VariantId { get; set; }

    /// <summary>
    ///     Ошибки
    /// </summary>
    [JsonPropertyName("errors")]
    public List<string> Errors { get; set; } = new();
}
