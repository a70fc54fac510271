namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Описание правил, применяемых в динамическом режиме.
/// </summary>
internal class TechDataDynamicModeRules : ITechDynamicRulesDescription
{
    /// <summary>
    /// Используется ли конечное изделие.
    /// </summary>
    public bool UseFinalProduct { get; set; }

    /// <summary>
    /// Правила исполнения техпроцесса.
    /// </summary>
    public List<TechDataDynamicModeRule> Rules { get; } = new();

    IReadOnlyList<ITechDataDynamicModeRule> ITechDynamicRulesDescription.Rules => Rules;

    public TechDataDynamicModeRulesDto ToDto()
    {
        return new TechDataDynamicModeRulesDto { UseFinalProduct = UseFinalProduct, Rules = Rules.Select(item => item.ToDto()).ToList() };
    }
}
