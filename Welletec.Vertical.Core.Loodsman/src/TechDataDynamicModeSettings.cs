namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Настройки динамического режима.
/// </summary>
internal class TechDataDynamicModeSettings : ITechDataDynamicModeSettings
{
    public TechDataDynamicModeSettings(TechDataDynamicModeSettingsDto data)
    {
        RuleId = data.RuleId;
        FinalProductId = data.FinalProductId;
        Parameters = (data.Parameters ?? new List<TechDataDynamicModeParameterDto>())
            .Select(item => new TechDataDynamicModeParameter(item))
            .ToList();
    }

    /// <summary>
    /// Настройки пусты, когда не заданы ни правило, ни конечное изделие, ни параметры.
    /// </summary>
    public bool IsEmpty => RuleId <= 0 && FinalProductId <= 0 && Parameters.Count == 0;

    /// <summary>
    /// Идентификатор правила.
    /// </summary>
    public int RuleId { get; }

    /// <summary>
    /// Параметры текущего правила.
    /// </summary>
    public IReadOnlyList<TechDataDynamicModeParameter> Parameters { get; }

    /// <summary>
    /// Идентификатор конечного изделия.
    /// </summary>
    public int FinalProductId { get; }

    IReadOnlyList<ITechDataDynamicModeParameter> ITechDataDynamicModeSettings.Parameters => Parameters;
}
