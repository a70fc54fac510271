using System.Collections.Generic;

namespace Welletec.Vertical.Core;

/// <summary>
/// Настройки динамического режима.
/// </summary>
public interface ITechDataDynamicModeSettings
{
    /// <summary>
    /// Индикация того, что текущие настройки пустые.
    /// </summary>
    bool IsEmpty { get; }

    /// <summary>
    /// Идентификатор правила.
    /// </summary>
    int RuleId { get; }

    /// <summary>
    /// Параметры текущего правила.
    /// </summary>
    IReadOnlyList<ITechDataDynamicModeParameter> Parameters { get; }

    /// <summary>
    /// Идентификатор конечного изделия.
    /// </summary>
    int FinalProductId { get; }
}
