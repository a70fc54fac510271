namespace Welletec.Vertical.Web.Server.DataTransferObjects.Objects;

/// <summary>
///     Запрос атрибутов объектов в деревьях заданных объектов
/// </summary>
public class FindObjectsAttributesRequestDto
{
    /// <summary>
    ///     Идентификаторы корневых объектов
    /// </summary>
    [JsonPropertyName("rootObjectIds")]
    public List<int> RootObjectIds { get; set; } = new();

    /// <summary>
    ///     Идентификаторы типов искомых объектов (пусто - все)
    /// </summary>
    [JsonPropertyName("objectTypesIds")]
    public List<int> ObjectTypesIds { get; set; } = new();

    /// <summary>
    ///     Имена атрибутов
    /// </summary>
    [JsonPropertyName("attributeNames")]
    public List<string> AttributeNames { get; set; } = new();
}
