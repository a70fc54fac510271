using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Функция сценария
/// </summary>
public class TechScriptFunctionDto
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
    /// Получает или задает тип возвращаемого значения
    /// </summary>
    [JsonPropertyName("returnType")]
    public string ReturnType { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает аргументы
    /// </summary>
    [JsonPropertyName("arguments")]
    public List<TechScriptFunctionArgumentDto> Arguments { get; set; } = new();

    /// <summary>
    /// Получает или задает тело функции
    /// </summary>
    [JsonPropertyName("body")]
    public string Body { get; set; } = string.Empty;
}
