namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Состояние ссылки на шаблон отчёта.
/// </summary>
public enum TemplateLinkState
{
    /// <summary>
    /// Шаблон найден, ключ и имя совпадают.
    /// </summary>
    OK,

    /// <summary>
    /// Шаблон найден, но ключ или имя отличаются.
    /// </summary>
    Different,

    /// <summary>
    /// Шаблон не найден ни по ключу, ни по имени.
    /// </summary>
    TemplateNotFound,
}
