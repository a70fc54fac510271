using Welletec.Vertical.Core.Enums;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataTransferObjects;

/// <summary>
/// Информация о варианте
/// </summary>
public class TechObjectVariantInfoDto
{
    /// <summary>
    /// Идентификатор группы изменений
    /// </summary>
    [JsonPropertyName("changeGroupId")]
    public int ChangeGroupId { get; set; }
    /// <summary>
    /// Название группы изменений
    /// </summary>
    [JsonPropertyName("groupChangeName")]
    public string? GroupChangeName { get; set; }
    /// <summary>
    /// Тип группы изменений
    /// </summary>
    [JsonPropertyName("groupChangeType")]
    public GroupChangeType GroupChangeType { get; set; }
    /// <summary>
    /// Признак того, что группа изменений учтена в текущей конфигурации
    /// </summary>
    [JsonPropertyName("isGroupInCurrentConf")]
    public bool IsGroupInCurrentConf { get; set; }
    /// <summary>
    /// Идентификатор варианта
    /// </summary>
    [JsonPropertyName("variantId")]
    public int VariantId { get; set; }
    /// <summary>
    /// Название варианта
    /// </summary>
    [JsonPropertyName("variantName")]
    public string? VariantName { get; set; }
    /// <summary>
    /// Признак того, что это базовый вариант
    /// </summary>
    [JsonPropertyName("isBasic")]
    public bool IsBasic { get; set; }
    /// <summary>
    /// Признак того, что вариант учтен в текущей конфигурации
    /// </summary>
    [JsonPropertyName("isVariantInCurrentConf")]
    public bool IsVariantInCurrentConf { get; set; }
    /// <summary>
    /// Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }
    /// <summary>
    /// Идентификатор предка
    /// </summary>
    [JsonPropertyName("parentId")]
    public int ParentId { get; set; }
    /// <summary>
    /// Наименование типа связи вида вариантности
    /// </summary>
    [JsonPropertyName("linkTypeName")]
    public string? LinkTypeName { get; set; }
    /// <summary>
    /// Идентификатор версии
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }
    /// <summary>
    /// Идентификатор типа
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }
    /// <summary>
    /// Идентификатор состояния
    /// </summary>
    [JsonPropertyName("stateId")]
    public int StateId { get; set; }
    /// <summary>
    /// Наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    /// <summary>
    /// Версия
    /// </summary>
    [JsonPropertyName("version")]
    public string? Version { get; set; }
    /// <summary>
    /// Согласованное расслоение
    /// </summary>
    [JsonPropertyName("checkoutId")]
    public int CheckoutId { get; set; }
    /// <summary>
    /// Уровень доступа
    /// </summary>
    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }
}
