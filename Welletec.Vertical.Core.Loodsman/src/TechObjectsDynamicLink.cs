namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// A link found by the dynamic rule, with the versions of the linked object the rule passed; the
/// link satisfies the rule when exactly one version passed.
/// </summary>
internal class TechObjectsDynamicLink : TechObjectsLink, ITechObjectsDynamicLink
{
    public TechObjectsDynamicLink(
        int linkId,
        ITechObject obj1,
        ITechObject obj2,
        ITechObjectsTypesLink typesLink,
        bool isExternal = false,
        double? quantity = null,
        int? order = null,
        int[] versionIds = null,
        string[] versions = null,
        TechDataRepository repository = null)
        : base(linkId, obj1, obj2, typesLink, isExternal, quantity, order, repository)
    {
        DynamicModeStatus = new TechObjectDynamicModeStatus
        {
            VersionIds = versionIds?.ToList() ?? [],
            Versions = versions?.ToList() ?? [],
            SatisfiesDynamicRule = versionIds?.Length == 1
        };
    }

    /// <inheritdoc />
    public TechObjectDynamicModeStatus DynamicModeStatus { get; }

    ITechObjectDynamicModeStatus ITechObjectsDynamicLink.DynamicModeStatus => DynamicModeStatus;
}
