using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Параметры правила конфигурирования
/// </summary>
public class GetRuleParamsOutputDto
{
    /// <summary>
    /// Идентификатор типа параметра (значение применимо только для параметров компонента)
    /// </summary>
    [JsonPropertyName("paramType")]
    public int ParamType { get; set; }

    /// <summary>
    /// Наименование параметра (параметра, продукта или константы)
    /// </summary>
    [JsonPropertyName("paramName")]
    public string ParamName { get; set; } = string.Empty;

    /// <summary>
    /// Тип данных параметра (определяет использование полей defaultValue и defaultValueType)
    /// </summary>
    [JsonPropertyName("valueType")]
    public int ValueType { get; set; }

    /// <summary>
    /// Значение по умолчанию (значение бессмысленно для переменных и свойств)
    /// </summary>
    [JsonPropertyName("defaultValue")]
    public string DefaultValue { get; set; } = string.Empty;

    /// <summary>
    /// Признак быстрого изменения параметра (флаг имеет смысл только для переменных)
    /// </summary>
    [JsonPropertyName("isQuickChange")]
    public bool IsQuickChange { get; set; }

    /// <summary>
    /// Способ определения значения по умолчанию (имеет смысл только для констант)
    /// </summary>
    [JsonPropertyName("defaultValueType")]
    public int DefaultValueType { get; set; }
}
