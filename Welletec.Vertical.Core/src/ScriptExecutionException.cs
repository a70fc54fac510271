namespace Welletec.Vertical.Core;

/// <summary>
/// Thrown when a model script cannot be found or fails while running.
/// </summary>
public class ScriptExecutionException : Exception
{
    public ScriptExecutionException(string message) : base(message)
    {
    }

    public ScriptExecutionException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
