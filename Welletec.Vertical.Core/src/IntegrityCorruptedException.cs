namespace Welletec.Vertical.Core;

/// <summary>
/// Thrown when stored model data does not have the expected form.
/// </summary>
public class IntegrityCorruptedException : Exception
{
    public IntegrityCorruptedException()
    {
    }
}
