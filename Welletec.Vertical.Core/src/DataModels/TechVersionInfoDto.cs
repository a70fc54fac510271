using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Версия технологии
/// </summary>
public class TechVersionInfoDto
{
    /// <summary>
    /// Получает или задает номер основной версии
    /// </summary>
    [JsonPropertyName("major")]
    public uint Major { get; set; }

    /// <summary>
    /// Получает или задает минорный номер версии
    /// </summary>
    [JsonPropertyName("minor")]
    public uint Minor { get; set; }

    /// <summary>
    /// Получает или задает номер патча версии
    /// </summary>
    [JsonPropertyName("patch")]
    public uint Patch { get; set; }

    /// <summary>
    /// Получает или задает номер сборки версии
    /// </summary>
    [JsonPropertyName("Build")]
    public uint Build { get; set; }

    /// <summary>
    /// A new instance takes all four parts from the current technology version, so a version
    /// missing from JSON reads as the current one, not 0.0.0.0.
    /// </summary>
    public TechVersionInfoDto()
    {
        Major = TechVersions.Current.Major;
        Minor = TechVersions.Current.Minor;
        Patch = TechVersions.Current.Patch;
        Build = TechVersions.Current.Build;
    }

    /// <summary>
    /// Разбор строкового представления версии
    /// </summary>
    /// <param name="data">входные данные</param>
    /// <returns>представление</returns>
    public static TechVersionInfoDto Parse(string data)
    {
        // Null and empty input both throw ArgumentNullException here, before parsing is attempted.
        if (string.IsNullOrEmpty(data))
        {
            throw new ArgumentNullException(nameof(data));
        }

        // The third part is taken from ServicePack and stored as Patch; the casts to uint assume
        // non-negative parts.
        var version = VersionInfo.Parse(data);
        return new TechVersionInfoDto()
        {
            Major = (uint)version.Major,
            Minor = (uint)version.Minor,
            Patch = (uint)version.ServicePack,
            Build = (uint)version.Build
        };
    }

    /// <summary>
    /// Получить строковое представление
    /// </summary>
    public override string ToString()
    {
        return $"{Major}.{Minor}.{Patch}.{Build}";
    }
}
