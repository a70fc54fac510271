namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Общие настройки менеджера данных.
/// </summary>
internal static class Globals
{
    /// <summary>
    /// Наибольшее число одновременных запросов к PLM в параллельных загрузках.
    /// </summary>
    public static readonly int BatchSize = 10;
}
