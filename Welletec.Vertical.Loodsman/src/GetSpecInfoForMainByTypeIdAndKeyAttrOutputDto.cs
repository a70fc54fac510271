using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Выходные параметры метода GetSpecInfoForMainByTypeIdAndKeyAttr
/// </summary>
public class GetSpecInfoForMainByTypeIdAndKeyAttrOutputDto
{
    /// <summary>
    /// Формируемая текстовая строка
    /// </summary>
    [JsonPropertyName("specInfo")]
    public string SpecInfo { get; set; } = string.Empty;

    /// <summary>
    /// Ключевой атрибут
    /// </summary>
    [JsonPropertyName("keyAttribute")]
    public string KeyAttribute { get; set; } = string.Empty;

    /// <summary>
    /// Код ошибки
    /// </summary>
    [JsonPropertyName("errorCode")]
    public int ErrorCode { get; set; }

    /// <summary>
    /// Идентификатор типа объекта (только для графических объектов и объектов спецификацийм всегда равен -1)
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }
}
