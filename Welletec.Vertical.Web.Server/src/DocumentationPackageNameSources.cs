namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Источник имени комплекта документации.
/// </summary>
public enum DocumentationPackageNameSources
{
    /// <summary>
    /// Имя объекта комплекта ТД.
    /// </summary>
    DocumentsPackageName,

    /// <summary>
    /// Имя техпроцесса.
    /// </summary>
    TechnologyName,
}
