namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Результат создания версии объекта
/// </summary>
public class CreateVersionResponseDto
{
    /// <summary>
    ///     Исходный объект
    /// </summary>
    [JsonPropertyName("initialObject")]
    public TechObjectDto? InitialObject { get; set; }

    /// <summary>
    ///     Созданная версия
    /// </summary>
    [JsonPropertyName("targetObject")]
    public TechObjectDto TargetObject { get; set; }

    /// <summary>
    ///     Идентификаторы связей созданной версии
    /// </summary>
    [JsonPropertyName("linkIds")]
    public List<int>? LinkIds { get; set; }
}
