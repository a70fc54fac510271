namespace Welletec.Vertical.Core;

/// <summary>
/// Параметры. доступные в каждом правиле.
/// </summary>
public interface ITechDataDynamicModeParameter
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
    /// Сопоставляемое значение.
    /// </summary>
    string Value { get; }

    /// <summary>
    /// Разрешение любого значения, если текущий параметр имеет пустое значение.
    /// </summary>
    bool AllowAnyValue { get; }
}
