using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Описание составной части по которой необходимо создать фиктивный элемент структуры
/// </summary>
public class AddLinkEntriesInputDto
{
    /// <summary>
    /// Идентификатор связи с составными частями
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }
    /// <summary>
    /// Составная часть на сборочном чертеже
    /// </summary>
    [JsonPropertyName("cadKey")]
    public string CadKey { get; set; }
    /// <summary>
    /// компановка составной части на сборочном чертеже
    /// </summary>
    [JsonPropertyName("cadPlacement")]
    public string CadPlacement { get; set; }
    /// <summary>
    /// минимальное количество составных частей
    /// </summary>
    [JsonPropertyName("minQuantity")]
    public double MinQuantity { get; set; }
    /// <summary>
    /// максимальное количество составных частей
    /// </summary>
    [JsonPropertyName("maxQuantity")]
    public double MaxQuantity { get; set; }
    /// <summary>
    /// Составная часть спецификации
    /// </summary>
    [JsonPropertyName("linkEntryGuid")]
    public string LinkEntryGuid { get; set; }
    /// <summary>
    /// Семейство составной части на сборочном чертеже
    /// </summary>
    [JsonPropertyName("familyKey")]
    public string FamilyKey { get; set; }
}
