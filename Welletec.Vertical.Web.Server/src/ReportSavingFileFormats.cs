namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Форматы файлов, в которых построенные документы сохраняются в комплект ТД.
/// </summary>
[Flags]
public enum ReportSavingFileFormats
{
    /// <summary>
    /// Не сохранять файлы.
    /// </summary>
    None = 0,

    /// <summary>
    /// Документ генератора отчётов (.vrp).
    /// </summary>
    Vrp = 1,

    /// <summary>
    /// PDF (.pdf).
    /// </summary>
    Pdf = 2,
}
