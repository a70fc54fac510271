using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Дополнительный параметр компонентов в правиле конфигурирования (продукта)
/// </summary>
public class GetRuleComponentParamsOutputDto
{
    /// <summary>
    /// Идентификатор типа параметра (значение применимо только для параметров компонента)
    /// </summary>
    [JsonPropertyName("paramType")]
    public int ParamType { get; set; }

    /// <summary>
    /// Наименование параметра
    /// </summary>
    [JsonPropertyName("paramName")]
    public string? ParamName { get; set; }

    /// <summary>
    /// Значение параметра
    /// </summary>
    [JsonPropertyName("paramValue")]
    public string? ParamValue { get; set; }

    /// <summary>
    /// Тип данных параметра (определяет использование полей paramValue и isAnyValue)
    /// </summary>
    [JsonPropertyName("valueType")]
    public int ValueType { get; set; }

    /// <summary>
    /// Значение может быть любым (значение применимо только для параметров продукта)
    /// </summary>
    [JsonPropertyName("isAnyValue")]
    public int IsAnyValue { get; set; }

    /// <summary>
    /// Признак быстрого изменения параметра (флаг имеет смысл только для переменных)
    /// </summary>
    [JsonPropertyName("isQuickChange")]
    public int IsQuickChange { get; set; }

    /// <summary>
    /// Признак отсутствия значения параметра
    /// </summary>
    [JsonPropertyName("isNoValue")]
    public bool IsNoValue { get; set; }
}
