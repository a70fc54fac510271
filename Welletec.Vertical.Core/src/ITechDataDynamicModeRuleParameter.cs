namespace Welletec.Vertical.Core;

/// <summary>
/// Параметры, доступные в каждом правиле.
/// </summary>
public interface ITechDataDynamicModeRuleParameter
{
    /// <summary>
    /// Идентификатор параметра.
    /// </summary>
    int Id { get; }

    /// <summary>
    /// Тип параметра.
    /// </summary>
    TechDataDynamicModeRuleParameterType Type { get; }

    /// <summary>
    /// Значение по умолчанию.
    /// </summary>
    string DefaultValue { get; }

    /// <summary>
    /// Declared on the rule parameter; the applied ITechDataDynamicModeParameter carries its own
    /// Value.
    /// </summary>
    bool IsHaveValue { get; }

    /// <summary>
    /// Declared on the rule parameter; the applied parameter has its own AllowAnyValue flag.
    /// </summary>
    bool IsAnyValue { get; }

    /// <summary>
    /// Получить DTO параметра правила исполнения.
    /// </summary>
    /// <returns>DTO параметра правила исполнения.</returns>
    TechDataDynamicModeRuleParameterDto ToDto();
}
