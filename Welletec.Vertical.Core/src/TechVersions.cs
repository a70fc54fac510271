// ReSharper disable InconsistentNaming
namespace Welletec.Vertical.Core;

/// <summary>
/// Fixed four-part version values, each built from four integers passed to TechVersionInfo.
/// </summary>
public static class TechVersions
{
    public static readonly TechVersionInfo FirstRelease =
        new TechVersionInfo(40, 0, 0, 0);

    public static readonly TechVersionInfo Release24Version =
        new TechVersionInfo(24, 0, 0, 1);

    public static readonly TechVersionInfo AliasesVersion =
        new TechVersionInfo(24, 0, 0, 2);

    public static readonly TechVersionInfo Release24_1Version =
        new TechVersionInfo(24, 1, 0, 1);

    /// <summary>
    /// Current is the same instance as Release24_1Version, so a newer release needs a new field and
    /// this line repointed.
    /// </summary>
    public static readonly TechVersionInfo Current = Release24_1Version;
}
