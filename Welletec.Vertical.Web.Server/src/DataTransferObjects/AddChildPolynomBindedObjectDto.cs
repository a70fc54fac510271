namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Добавляемый объект, привязанный к объекту внешней системы
/// </summary>
public class AddChildPolynomBindedObjectDto
{
    /// <summary>
    ///     Идентификатор объекта
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    ///     Связь, на место которой встает новая
    /// </summary>
    [JsonPropertyName("targetLink")]
    public ITechObjectsLink? TargetLink { get; set; }

    /// <summary>
    ///     Значения атрибутов новой связи
    /// </summary>
    [JsonPropertyName("attributes")]
    public List<ITechObjectsLinkAttribute> Attributes { get; set; } = new();
}
