// Stand-in for the maker's outside logging library (namespace Welletec).

namespace Welletec;

/// <summary>
/// Writes log entries to the standard error stream. Kinds of log that keep their entries derive
/// from it and override <see cref="Write"/>.
/// </summary>
public class Logger
{
    /// <summary>
    /// Gets the logger of the process.
    /// </summary>
    public static Logger Current { get; } = new();

    public void Error(string message, string description) => Write("ERROR", message, description);

    public void Warn(string message, string description = null) => Write("WARN", message, description);

    public void Debug(string message, string description) => Write("DEBUG", message, description);

    /// <summary>
    /// Writes one entry: time, level, message and, if given, the description.
    /// </summary>
    protected virtual void Write(string level, string message, string description)
    {
        var text = string.IsNullOrEmpty(description) ? message : $"{message} {description}";
        Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {text}");
    }
}
