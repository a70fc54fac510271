// Stand-in for the maker's outside licence library (namespace Welletec): the states of a licence check.

namespace Welletec;

/// <summary>
/// The result of a licence check.
/// </summary>
public enum ProtectStatus
{
    /// <summary>
    /// The check failed.
    /// </summary>
    Fail,

    /// <summary>
    /// No licence is available.
    /// </summary>
    Unavailable,

    /// <summary>
    /// The licence has expired.
    /// </summary>
    VerticalExpired,

    /// <summary>
    /// All the licence's users are taken.
    /// </summary>
    VerticalLockedUsers,
}
