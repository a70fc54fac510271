// Stand-in for the maker's outside library type Welletec.VersionInfo.

using System.Globalization;

namespace Welletec;

/// <summary>
/// A four-part version: Major.Minor.ServicePack.Build.
/// </summary>
public readonly struct VersionInfo : IComparable<VersionInfo>, IEquatable<VersionInfo>
{
    public VersionInfo(int major, int minor, int servicePack, int build)
    {
        Major = major;
        Minor = minor;
        ServicePack = servicePack;
        Build = build;
    }

    public int Major { get; }

    public int Minor { get; }

    public int ServicePack { get; }

    public int Build { get; }

    /// <summary>
    /// Reads "1", "1.2", "1.2.3" or "1.2.3.4" (missing parts are 0); throws
    /// <see cref="FormatException"/> for other text.
    /// </summary>
    public static VersionInfo Parse(string text) =>
        TryParse(text, out var version) ? version : throw new FormatException($"'{text}' is not a version.");

    public static bool TryParse(string text, out VersionInfo version)
    {
        version = default;
        var parts = (text ?? string.Empty).Trim().Split('.');
        if (parts.Length > 4)
        {
            return false;
        }

        var numbers = new int[4];
        for (var i = 0; i < parts.Length; i++)
        {
            if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
            {
                return false;
            }
        }

        version = new VersionInfo(numbers[0], numbers[1], numbers[2], numbers[3]);
        return true;
    }

    public int CompareTo(VersionInfo other) => CompareTo(other, 4);

    /// <summary>
    /// Compares only the first <paramref name="parts"/> parts (Major, Minor, ServicePack, Build).
    /// </summary>
    public int CompareTo(VersionInfo other, int parts)
    {
        int[] left = [Major, Minor, ServicePack, Build];
        int[] right = [other.Major, other.Minor, other.ServicePack, other.Build];
        for (var i = 0; i < parts && i < left.Length; i++)
        {
            if (left[i] != right[i])
            {
                return left[i].CompareTo(right[i]);
            }
        }

        return 0;
    }

    public bool Equals(VersionInfo other) => CompareTo(other) == 0;

    public override bool Equals(object obj) => obj is VersionInfo other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Major, Minor, ServicePack, Build);

    public override string ToString() => $"{Major}.{Minor}.{ServicePack}.{Build}";

    /// <summary>
    /// Replaces "{Major}", "{Minor}", "{ServicePack}" and "{Build}" in <paramref name="format"/>.
    /// </summary>
    public string ToString(string format) => format
        .Replace("{Major}", Major.ToString(CultureInfo.InvariantCulture))
        .Replace("{Minor}", Minor.ToString(CultureInfo.InvariantCulture))
        .Replace("{ServicePack}", ServicePack.ToString(CultureInfo.InvariantCulture))
        .Replace("{Build}", Build.ToString(CultureInfo.InvariantCulture));
}
