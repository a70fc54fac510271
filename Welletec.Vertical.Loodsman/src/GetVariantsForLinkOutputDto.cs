using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Варианты исполнения карточки связи
/// </summary>
public class GetVariantsForLinkOutputDto
{
    /// <summary>
    /// Идентификатор группы вариантов
    /// </summary>
    [JsonPropertyName("groupId")]
    public int GroupId { get; set; }
    /// <summary>
    /// Имя группы вариантов
    /// </summary>
    [JsonPropertyName("groupName")]
    public string GroupName { get; set; }
    /// <summary>
    /// Идентификатор карточки связи
    /// </summary>
    [JsonPropertyName("varianId")]
    public int VarianId { get; set; }
    /// <summary>
    /// Код варианта
    /// </summary>
    [JsonPropertyName("variantName")]
    public string VariantName { get; set; }
    /// <summary>
    /// Идентификатор версии
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }
}
