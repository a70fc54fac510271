using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Перечень объектов вошедших в заданный объект
/// </summary>
public class GetLinkedObjects2OutputDto
{
    /// <summary>
    /// Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }
    /// <summary>
    /// Идентификатор версии объекта
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    /// <summary>
    /// Номер раздела
    /// </summary>
    [JsonPropertyName("typeOrder")]
    public int TypeOrder { get; set; }

    /// <summary>
    /// Тип объекта
    /// </summary>
    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }

    /// <summary>
    /// Обозначение объекта
    /// </summary>
    [JsonPropertyName("product")]
    public string Product { get; set; } = string.Empty;

    /// <summary>
    /// Версия
    /// </summary>
    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Код наименования состояния объекта
    /// </summary>
    [JsonPropertyName("stateId")]
    public int StateId { get; set; }

    /// <summary>
    /// Ревизия объекта
    /// </summary>
    [JsonPropertyName("revision")]
    public int Revision { get; set; }

    /// <summary>
    /// Идентификатор единицы измерения
    /// </summary>
    [JsonPropertyName("unitGuid")]
    public string UnitGuid { get; set; } = string.Empty;

    /// <summary>
    /// Минимальное количество экземпляров в структуре
    /// </summary>
    [JsonPropertyName("minQuantity")]
    public double? MinQuantity { get; set; }

    /// <summary>
    /// Максимальное количество экземпляров в структуре
    /// </summary>
    [JsonPropertyName("maxQuantity")]
    public double? MaxQuantity { get; set; }

    /// <summary>
    /// Наименование состояния объекта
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
    /// Идентификатор объекта (альтернативный ключ экземпляра)
    /// </summary>
    [JsonPropertyName("guid")]
    public string Guid { get; set; } = string.Empty;

    /// <summary>
    /// Номер группы
    /// </summary>
    [JsonPropertyName("linkOrder")]
    public int? LinkOrder { get; set; }
}
