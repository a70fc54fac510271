namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Параметр правила динамического режима.
/// </summary>
internal class TechDataDynamicModeRuleParameter : ITechDataDynamicModeRuleParameter
{
    /// <summary>
    /// Идентификатор параметра.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Тип параметра.
    /// </summary>
    public TechDataDynamicModeRuleParameterType Type { get; set; }

    /// <summary>
    /// Значение по умолчанию.
    /// </summary>
    public string DefaultValue { get; set; } = string.Empty;

    /// <summary>
    /// Имеет ли параметр значение.
    /// </summary>
    public bool IsHaveValue { get; set; }

    /// <summary>
    /// Допустимо ли любое значение.
    /// </summary>
    public bool IsAnyValue { get; set; }

    public TechDataDynamicModeRuleParameterDto ToDto()
    {
        return new TechDataDynamicModeRuleParameterDto
        {
            Id = Id,
            Type = Type,
            DefaultValue = DefaultValue,
            IsHaveValue = IsHaveValue,
            IsAnyValue = IsAnyValue
        };
    }
}
