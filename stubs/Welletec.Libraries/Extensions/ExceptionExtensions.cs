// Stand-in for the maker's outside library Welletec.Extensions.

namespace Welletec.Extensions;

/// <summary>
/// Helpers for exceptions.
/// </summary>
public static class ExceptionExtensions
{
    /// <summary>
    /// Returns the message of the exception and of each inner exception, one a line, each
    /// distinct message once.
    /// </summary>
    public static string GetMessage(this Exception exception)
    {
        var messages = new List<string>();
        for (var current = exception; current != null; current = current.InnerException)
        {
            if (!string.IsNullOrEmpty(current.Message) && !messages.Contains(current.Message))
            {
                messages.Add(current.Message);
            }
        }

        return string.Join(Environment.NewLine, messages);
    }
}
