// Stand-in for the maker's outside logging library: one entry of a log, as the report engine's
// logger raises it and as the server keeps its own session logs.
namespace Welletec;

/// <summary>
/// One log entry: who wrote it, its level, message, description and time.
/// </summary>
public class LogEntry
{
    public LogEntry(string source, LogEntryLevel level, string message, string description, LogEntryDisplayMethod displayMethod = LogEntryDisplayMethod.None)
    {
        Source = source;
        Level = level;
        Message = message;
        Description = description;
        DisplayMethod = displayMethod;
        Time = DateTime.Now;
    }

    public string Source { get; }

    public LogEntryLevel Level { get; }

    public string Message { get; }

    public string Description { get; }

    public LogEntryDisplayMethod DisplayMethod { get; }

    public DateTime Time { get; }
}

/// <summary>
/// How an entry is shown to the user.
/// </summary>
public enum LogEntryDisplayMethod
{
    None
}
