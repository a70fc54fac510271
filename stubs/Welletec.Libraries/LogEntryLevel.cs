// Stand-in for the maker's outside logging library: the levels of a log entry.
namespace Welletec;

/// <summary>
/// Уровень записи журнала.
/// </summary>
public enum LogEntryLevel
{
    Information,
    Warning,
    Error,
    Critical,
    Fatal
}
