// Stand-in for the maker's outside base library (namespace Welletec): the error of a missing item.

namespace Welletec;

/// <summary>
/// Thrown when a requested item does not exist.
/// </summary>
public class NotFoundException : Exception
{
    public NotFoundException(string message)
        : base(message)
    {
    }
}
