namespace Welletec.Vertical.Web.Server.Controllers;

/// <summary>
/// Сведения о заголовке запроса с контекстом технологических данных.
/// </summary>
internal static class TechDataContextHelper
{
    /// <summary>
    /// Имя заголовка с контекстом технологических данных (то же, что <see cref="Globals.VerticalContextHeader"/>).
    /// </summary>
    public const string HeaderName = "tech-data-context";
}
