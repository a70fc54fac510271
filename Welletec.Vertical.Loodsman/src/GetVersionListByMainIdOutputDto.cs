using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Информация об объекте и версии объекта (ListVersionsView)
/// </summary>
public class GetVersionListByMainIdOutputDto
{
    /// <summary>
    /// Идентификатор объекта
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }
    /// <summary>
    /// Код наименования
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Идентификатор типа объекта
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }
    /// <summary>
    /// Обозначение
    /// </summary>
    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;
    /// <summary>
    /// Дата создания версии объекта
    /// </summary>
    [JsonPropertyName("dateOfCreate")]
    public DateTimeOffset DateOfCreate { get; set; }
    /// <summary>
    /// Идентификатор состояния объекта
    /// </summary>
    [JsonPropertyName("stateId")]
    public int StateId { get; set; }
    /// <summary>
    /// Ревизия
    /// </summary>
    [JsonPropertyName("revision")]
    public int Revision { get; set; }
    /// <summary>
    /// Код наименования состояния
    /// </summary>
    [JsonPropertyName("labelName")]
    public string LabelName { get; set; } = string.Empty;
    /// <summary>
    /// Идентификатор блокировки
    /// </summary>
    [JsonPropertyName("lockId")]
    public int LockId { get; set; }
    /// <summary>
    /// Уровень доступа к объекту
    /// </summary>
    [JsonPropertyName("accessLevel")]
    public int AccessLevel { get; set; }
    /// <summary>
    /// Идентификатор состояния объекта
    /// </summary>
    [JsonPropertyName("label")]
    public int Label { get; set; }
    /// <summary>
    /// Идентификатор родительской версии объекта
    /// </summary>
    [JsonPropertyName("parentVersionId")]
    public int ParentVersionId { get; set; }
    /// <summary>
    /// код владельца версии объекта
    /// </summary>
    [JsonPropertyName("ownerUserId")]
    public int? OwnerUserId { get; set; }
    /// <summary>
    /// Логин владельца версии объекта
    /// </summary>
    [JsonPropertyName("ownerUserLogin")]
    public string OwnerUserLogin { get; set; } = string.Empty;
    /// <summary>
    /// ФИО владельца объекта
    /// </summary>
    [JsonPropertyName("ownerUserFullName")]
    public string OwnerUserFullName { get; set; } = string.Empty;
    /// <summary>
    /// Организация-источник
    /// </summary>
    [JsonPropertyName("sourceOrganizationName")]
    public string SourceOrganizationName { get; set; } = string.Empty;
    /// <summary>
    /// Дата последнего синхронизированного изменения версии
    /// </summary>
    [JsonPropertyName("syncLastChangedDate")]
    public DateTimeOffset? SyncLastChangedDate { get; set; }
    /// <summary>
    /// Дата последнего изменения версии
    /// </summary>
    [JsonPropertyName("lastChangedDate")]
    public DateTimeOffset LastChangedDate { get; set; }
}
