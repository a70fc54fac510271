using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Информация о компоновке для заданной связи между объектами
/// </summary>
public class GetLinkEntriesOutputDto
{
    /// <summary>
    /// Идентификатор связи между объектами
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }
    /// <summary>
    /// Идентификатор составных элементов структуры
    /// </summary>
    [JsonPropertyName("linkEntryId")]
    public int LinkEntryId { get; set; }
    /// <summary>
    /// Вид составного элемента структуры
    /// </summary>
    [JsonPropertyName("linkEntryKind")]
    public int LinkEntryKind { get; set; }
    /// <summary>
    /// Составная часть на сборочном чертеже
    /// </summary>
    [JsonPropertyName("cadKey")]
    public string CadKey { get; set; } = string.Empty;
    /// <summary>
    /// Положение фигуры в графическом результате
    /// </summary>
    [JsonPropertyName("cadPlacement")]
    public string CadPlacement { get; set; } = string.Empty;
    /// <summary>
    /// Минимальное возможное количество экземпляров в составе другого объекта
    /// </summary>
    [JsonPropertyName("minQuantity")]
    public double MinQuantity { get; set; }
    /// <summary>
    /// Максимальное возможное количество экземпляров в составе другого объекта
    /// </summary>
    [JsonPropertyName("maxQuantity")]
    public double MaxQuantity { get; set; }
    /// <summary>
    /// Идентификатор объекта (альтернативный ключ составного элемента структуры)
    /// </summary>
    [JsonPropertyName("linkEntryGuid")]
    public string LinkEntryGuid { get; set; } = string.Empty;
    /// <summary>
    /// Семейство составной части на сборочном чертеже
    /// </summary>
    [JsonPropertyName("familyKey")]
    public string FamilyKey { get; set; } = string.Empty;
}
