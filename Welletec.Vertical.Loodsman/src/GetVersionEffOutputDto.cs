using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Дополнительный параметр для выбора версии ГО (ListEffectivity)
/// </summary>
public class GetVersionEffOutputDto
{
    /// <summary>
    /// Идентификатор параметра выбора версии ГО
    /// </summary>
    [JsonPropertyName("effId")]
    public int EffId { get; set; }
    /// <summary>
    /// Тип карточки классификатора выбора версии ГО
    /// </summary>
    [JsonPropertyName("effTypeId")]
    public int EffTypeId { get; set; }
    /// <summary>
    /// Имя типа карточки классификатора выбора версии ГО
    /// </summary>
    [JsonPropertyName("effTypeName")]
    public string EffTypeName { get; set; }
    /// <summary>
    /// Идентификатор объекта, для которого выполняется параметр выбора версии ГО
    /// </summary>
    [JsonPropertyName("finalProductId")]
    public int FinalProductId { get; set; }
}
