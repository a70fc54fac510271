namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Результат заполнения атрибута объекта из внешнего источника
/// </summary>
public class FillExternalObjectAttributesResponseDto
{
    /// <summary>
    ///     Атрибут
    /// </summary>
    [JsonPropertyName("attribute")]
    public TechObjectAttributeDto Attribute { get; set; }

    /// <summary>
    ///     Атрибут заполнен
    /// </summary>
    [JsonPropertyName("wasFilled")]
    public bool WasFilled { get; set; }

    /// <summary>
    ///     Сообщение об ошибке
    /// </summary>
    [JsonPropertyName("errorMessage")]
    public string ErrorMessage { get; set; } = string.Empty;
}
