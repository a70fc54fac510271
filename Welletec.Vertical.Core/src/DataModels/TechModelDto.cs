using Welletec.Vertical.Core.Converters;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Технологический шаблон модели
/// </summary>
public class TechModelDto
{
    /// <summary>
    /// Получает или задает версию технологии
    /// </summary>
    [JsonPropertyName("version")]
    [JsonConverter(typeof(TechVersionInfoDtoJsonConverter))]
    public TechVersionInfoDto Version { get; set; } = new()
    {
        Major = TechVersions.Current.Major
    };

    /// <summary>
    /// Получает или задает типы объектов
    /// </summary>
    [JsonPropertyName("types")]
    public List<TechObjectTypeDto> Types { get; set; } = new();

    /// <summary>
    /// Получает или задает типы атрибутов
    /// </summary>
    [JsonPropertyName("attributes")]
    public List<TechAttributeTypeDto> Attributes { get; set; } = new();

    /// <summary>
    /// Получает или задает типы связей
    /// </summary>
    [JsonPropertyName("links")]
    public List<TechLinkTypeDto> Links { get; set; } = new();

    /// <summary>
    /// Получает или задает типы связей объектов
    /// </summary>
    [JsonPropertyName("typesLinks")]
    public List<TechObjectsTypesLinkDto> TypesLinks { get; set; } = new();

    /// <summary>
    /// Получает или задает типы состояний
    /// </summary>
    [JsonPropertyName("states")]
    public List<TechStateTypeDto> States { get; set; } = new();

    /// <summary>
    /// Получает или задает типы объектов с типами состояния
    /// </summary>
    [JsonPropertyName("typesStates")]
    public List<TechObjectTypeStateDto> TypesStates { get; set; } = new();

    /// <summary>
    /// Получает или задает список предопределённых фильтров
    /// </summary>
    [JsonPropertyName("filters")]
    public List<TechFilterDto> Filters { get; set; } = new();

    /// <summary>
    /// Получает или задает типы маркеров
    /// </summary>
    [JsonPropertyName("markers")]
    public List<TechMarkerTypeDto> Markers { get; set; } = new();

    /// <summary>
    /// Получает или задает константы
    /// </summary>
    [JsonPropertyName("constants")]
    public List<TechConstantDto> Constants { get; set; } = new();

    /// <summary>
    /// Получает или задает нумераторы
    /// </summary>
    [JsonPropertyName("numerators")]
    public List<TechNumeratorDto> Numerators { get; set; } = new();

    /// <summary>
    /// Функции
    /// </summary>
    [JsonPropertyName("functions")]
    public List<TechScriptFunctionDto> Functions { get; set; } = new();

    /// <summary>
    /// Словарь пользовательских данных
    /// </summary>
    [JsonPropertyName("customData")]
    public Dictionary<System.Guid, byte[]> CustomData { get; set; } = new();

    /// <summary>
    /// Для сборки
    /// </summary>
    [JsonIgnore]
    public byte[] Assembly { get; set; } = null!;
}
