namespace Welletec.Vertical.Core;

/// <summary>
/// Описание правила динамического режима. 
/// </summary>
public interface ITechDataDynamicModeRule
{
    /// <summary>
    /// Идентификатор правила. 
    /// </summary>
    int Id { get; }

    /// <summary>
    /// Имя правила. 
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Получить DTO правила исполнения по текущим настройкам.
    /// </summary>
    /// <returns>DTO правила исполнения.</returns>
    TechDataDynamicModeRuleDto ToDto();
}
