using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

/// <summary>
/// Версия технологической модели.
/// </summary>
public class TechVersionInfo : IComparable<TechVersionInfo>
{
    /// <summary>
    /// Copies the four parts of the stored version.
    /// </summary>
    public TechVersionInfo(TechVersionInfoDto data)
        : this(data.Major, data.Minor, data.Patch, data.Build)
    {
    }

    public TechVersionInfo(uint major, uint minor, uint patch, uint build)
    {
        Major = major;
        Minor = minor;
        Patch = patch;
        Build = build;
    }

    /// <summary>
    /// Основной номер версии.
    /// </summary>
    public uint Major { get; }

    /// <summary>
    /// Минорный номер версии.
    /// </summary>
    public uint Minor { get; }

    /// <summary>
    /// Номер патча.
    /// </summary>
    public uint Patch { get; }

    /// <summary>
    /// Номер сборки.
    /// </summary>
    public uint Build { get; }

    /// <summary>
    /// Сравнивает все четыре части версии.
    /// </summary>
    public int CompareTo(TechVersionInfo other) => CompareTo(other, 4);

    /// <summary>
    /// Compares only the first <paramref name="parts"/> parts in the order Major, Minor, Patch,
    /// Build; the first unequal part decides. Zero parts compare as equal.
    /// </summary>
    public int CompareTo(TechVersionInfo other, ushort parts)
    {
        uint[] left = [Major, Minor, Patch, Build];
        uint[] right = [other.Major, other.Minor, other.Patch, other.Build];
        for (var i = 0; i < parts && i < left.Length; i++)
        {
            var result = left[i].CompareTo(right[i]);
            if (result != 0)
            {
                return result;
            }
        }

        return 0;
    }

    /// <summary>
    /// Возвращает DTO-объект.
    /// </summary>
    public TechVersionInfoDto ToDto() =>
        new TechVersionInfoDto
        {
            Major = Major,
            Minor = Minor,
            Patch = Patch,
            Build = Build
        };
}
