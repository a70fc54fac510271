namespace Welletec.Vertical.Core;

/// <summary>
/// Описание правил, применяемых в динамическом режиме.
/// </summary>
public interface ITechDynamicRulesDescription
{
    /// <summary>
    /// Используется ли конечное изделие.
    /// </summary>
    bool UseFinalProduct { get; }

    /// <summary>
    /// Определяет правила исполнения техпроцесса.
    /// </summary>
    IReadOnlyList<ITechDataDynamicModeRule> Rules { get; }

    /// <summary>
    /// Получить DTO объекта с описанием правил, применяемых в динамическом режиме.
    /// </summary>
    /// <returns>DTO экземпляра.</returns>
    TechDataDynamicModeRulesDto ToDto();
}
