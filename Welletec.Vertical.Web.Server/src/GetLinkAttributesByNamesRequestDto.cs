namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Запрос на получение атрибутов объекта по их именам и линку
/// </summary>
public class GetLinkAttributesByNamesRequestDto
{
    /// <summary>
    ///     Имена запрашиваемых атрибутов
    /// </summary>
    [JsonPropertyName("attributesNames")]
    public List<string> AttributesNames { get; set; } = new();
}
