using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Нумератор
/// </summary>
public class TechNumeratorDto
{
    /// <summary>
    /// Получает или задает идентификатор
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Получает или задает наименование
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает отображаемое наименование
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает описание
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает идентификатор типа объекта-владельца
    /// </summary>
    [JsonPropertyName("parentId")]
    public int ParentId { get; set; }

    /// <summary>
    /// Получает или задает начальное значение
    /// </summary>
    [JsonPropertyName("start")]
    public int Start { get; set; }

    /// <summary>
    /// Получает или задает длину номера
    /// </summary>
    [JsonPropertyName("length")]
    public int Length { get; set; }

    /// <summary>
    /// Получает или задает шаг
    /// </summary>
    [JsonPropertyName("step")]
    public int Step { get; set; }

    /// <summary>
    /// Получает или задает функцию вычисления номера
    /// </summary>
    [JsonPropertyName("function")]
    public TechScriptFunctionDto Function { get; set; } = new();

    /// <summary>
    /// Получает или задает параметры
    /// </summary>
    [JsonPropertyName("parameters")]
    public List<TechNumeratorParametersDto> Parameters { get; set; } = new();
}
