namespace Welletec.Vertical.Core;

/// <summary>
/// Thrown when a model constant that the code needs is missing or empty.
/// </summary>
public class TechConstantException : Exception
{
    public TechConstantException(string message) : base(message)
    {
    }
}
