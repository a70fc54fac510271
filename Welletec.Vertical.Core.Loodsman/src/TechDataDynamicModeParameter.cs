namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Параметр правила в настройках динамического режима.
/// </summary>
internal class TechDataDynamicModeParameter : ITechDataDynamicModeParameter
{
    public TechDataDynamicModeParameter(TechDataDynamicModeParameterDto data)
    {
        Id = data.Id;
        Type = (TechDataDynamicModeRuleParameterType)data.Type;
        Value = data.Value ?? string.Empty;
        // Пустое значение означает «любое значение».
        AllowAnyValue = string.IsNullOrEmpty(data.Value);
    }

    /// <summary>
    /// Идентификатор параметра.
    /// </summary>
    public int Id { get; }

    /// <summary>
    /// Тип параметра.
    /// </summary>
    public TechDataDynamicModeRuleParameterType Type { get; }

    /// <summary>
    /// Сопоставляемое значение.
    /// </summary>
    public string Value { get; }

    /// <summary>
    /// Разрешение любого значения, если значение пустое.
    /// </summary>
    public bool AllowAnyValue { get; }
}
