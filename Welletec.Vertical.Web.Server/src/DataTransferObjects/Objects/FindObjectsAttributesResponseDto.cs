namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Атрибуты объекта
/// </summary>
public class FindObjectsAttributesResponseDto
{
    /// <summary>
    ///     Идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    ///     Идентификатор типа объекта
    /// </summary>
    [JsonPropertyName("objectTypeId")]
    public int ObjectTypeId { get; set; }

    /// <summary>
    ///     Наименование объекта
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     Атрибуты
    /// </summary>
    [JsonPropertyName("attributes")]
    public List<TechObjectAttributeDto> Attributes { get; set; } = new();
}
