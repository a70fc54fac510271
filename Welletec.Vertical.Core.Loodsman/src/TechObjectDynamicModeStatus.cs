namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Текущее динамическое состояние объекта.
/// </summary>
internal class TechObjectDynamicModeStatus : ITechObjectDynamicModeStatus
{
    /// <summary>
    /// Удовлетворяет ли объект динамическому правилу.
    /// </summary>
    public bool SatisfiesDynamicRule { get; set; }

    /// <summary>
    /// Идентификаторы версий объекта.
    /// </summary>
    public List<int> VersionIds { get; set; } = new();

    /// <summary>
    /// Номера версий объекта.
    /// </summary>
    public List<string> Versions { get; set; } = new();

    IReadOnlyList<int> ITechObjectDynamicModeStatus.VersionIds => VersionIds;

    IReadOnlyList<string> ITechObjectDynamicModeStatus.Versions => Versions;

    public TechObjectDynamicStatusDto ToDto()
    {
        return new TechObjectDynamicStatusDto { SatisfiesDynamicRule = SatisfiesDynamicRule, VersionIds = VersionIds.ToList(), Versions = Versions.ToList() };
    }
}
