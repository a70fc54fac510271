using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Тип объекта
/// </summary>
public class TechObjectTypeDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает идентификатор во внешней системе
    /// </summary>
    [JsonPropertyName("externalId")]
    public int ExternalId { get; set; }

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает отображаемое в программах наименование
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает псевдоним типа для выражений, например в задачах
    /// </summary>
    [JsonPropertyName("alias")]
    public string Alias { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает описание
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает идентификатор предка
    /// </summary>
    [JsonPropertyName("baseId")]
    public int BaseId { get; set; }

    /// <summary>
    /// Получает или задает признак принадлежности объектов к документам
    /// </summary>
    [JsonPropertyName("isDocument")]
    public bool IsDocument { get; set; }

    /// <summary>
    /// Получает или задает признак абстрактного типа
    /// </summary>
    [JsonPropertyName("isAbstract")]
    public bool IsAbstract { get; set; }

    /// <summary>
    /// Получает или задает признак того, что для объектов этого типа разрешено создавать версии
    /// </summary>
    [JsonPropertyName("isVersioned")]
    public bool IsVersioned { get; set; }

    /// <summary>
    /// Получает или задает признак того, что это системный тип
    /// </summary>
    [JsonPropertyName("isSystem")]
    public bool IsSystem { get; set; }

    /// <summary>
    /// Получает или задает наименование ключевого атрибута
    /// Все типы, производные от данного типа будут использовать тот же ключевой атрибут
    /// </summary>
    [JsonPropertyName("keyAttributeName")]
    public string KeyAttributeName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает привязку
    /// </summary>
    [JsonPropertyName("binding")]
    public TechObjectTypeBindingDto Binding { get; set; } = new();

    /// <summary>
    /// Получает или задает атрибуты
    /// </summary>
    [JsonPropertyName("attributes")]
    public List<TechObjectTypeAttributeDto> Attributes { get; set; } = new();

    /// <summary>
    /// Получает или задает маркеры
    /// </summary>
    [JsonPropertyName("markers")]
    public List<TechMarkerDto> Markers { get; set; } = new();

    /// <summary>
    /// Получает или задает оформление
    /// </summary>
    [JsonPropertyName("decoration")]
    public TechObjectTypeDecorationDto Decoration { get; set; } = new();

    /// <summary>
    /// Получает или задает функцию для Вычисление поля объекта "Строковое представление"
    /// </summary>
    [JsonPropertyName("toStringFunction")]
    public TechScriptFunctionDto ToStringFunction { get; set; } = new();

    /// <summary>
    /// Получает или задает функцию для проверки корректности объектов
    /// </summary>
    [JsonPropertyName("verifyFunction")]
    public TechScriptFunctionDto VerifyFunction { get; set; } = new();

    /// <summary>
    /// Получает или задает серверные функции
    /// </summary>
    [JsonPropertyName("functions")]
    public List<TechScriptFunctionDto> Functions { get; set; } = new();

    /// <summary>
    /// Получает или задает вариативные опции технологии
    /// </summary>
    [JsonPropertyName("variativeTechnologyOptions")]
    public TechObjectTypeVariativeTechnologyOptionsDto VariativeTechnologyOptions { get; set; } = new();
}
