namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Modes of the link information request (ObjectInfo.GetInfoAboutLinksByIdsAsync).
/// </summary>
public enum LoodsmanTranslationNamedParamsLink
{
    /// <summary>
    /// The link with the versions it joins (GetInfoAboutLinkMode2OutputDto).
    /// </summary>
    AttributesAndVersions = 2
}
