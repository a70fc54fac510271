namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Правило динамического режима.
/// </summary>
internal class TechDataDynamicModeRule : ITechDataDynamicModeRule
{
    /// <summary>
    /// Идентификатор правила.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Имя правила.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    public TechDataDynamicModeRuleDto ToDto()
    {
        return new TechDataDynamicModeRuleDto { Id = Id, Name = Name };
    }
}
