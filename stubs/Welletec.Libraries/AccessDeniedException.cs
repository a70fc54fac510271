// Stand-in for the maker's outside base library (namespace Welletec): the error of a refused operation.

namespace Welletec;

/// <summary>
/// Thrown when the caller may not do the requested operation.
/// </summary>
public class AccessDeniedException : Exception
{
    public AccessDeniedException(string message)
        : base(message)
    {
    }
}
