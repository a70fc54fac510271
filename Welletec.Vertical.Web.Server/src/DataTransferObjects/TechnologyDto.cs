namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Технология
/// </summary>
public class TechnologyDto : TechObjectDto
{
    /// <summary>
    ///     Вид шаблонности технологии
    /// </summary>
    [JsonPropertyName("templatedType")]
    public TechTemplatedType TemplatedType { get; set; }

    /// <summary>
    ///     Идентификаторы технологий-шаблонов
    /// </summary>
    [JsonPropertyName("connectedTechnologies")]
    public List<int> ConnectedTechnologies { get; set; } = new();

    /// <summary>
    ///     Состояние в динамическом режиме (вне его технология удовлетворяет правилу)
    /// </summary>
    [JsonPropertyName("dynamicStatus")]
    public TechObjectDynamicStatusDto DynamicStatus { get; set; } = new() { SatisfiesDynamicRule = true };

    /// <summary>
    ///     Связь с прототипом (для единичной технологии)
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    ///     Дата создания расслоения технологии
    /// </summary>
    [JsonPropertyName("checkoutDate")]
    public DateTime? CheckoutDate { get; set; }
}
