// Stand-in for the maker's outside report engine (namespace Welletec.Reports): the build log.

namespace Welletec.Reports;

/// <summary>
/// The log of a report build: every entry is raised through <see cref="EntryAdded"/> and written
/// nowhere else.
/// </summary>
public class Logger : Welletec.Logger
{
    public event EventHandler<LogEntryAddedEventArgs> EntryAdded;

    public void Info(string message, string description = null) => Write("INFO", message, description);

    protected override void Write(string level, string message, string description)
    {
        var entryLevel = level switch
        {
            "ERROR" => LogEntryLevel.Error,
            "WARN" => LogEntryLevel.Warning,
            _ => LogEntryLevel.Information
        };
        EntryAdded?.Invoke(this, new LogEntryAddedEventArgs(new LogEntry(nameof(Builder.ReportBuilder), entryLevel, message, description ?? string.Empty)));
    }
}

/// <summary>
/// Carries the entry just added to a <see cref="Logger"/>.
/// </summary>
public class LogEntryAddedEventArgs : EventArgs
{
    public LogEntryAddedEventArgs(LogEntry entry)
    {
        Entry = entry;
    }

    public LogEntry Entry { get; }
}
