// Stand-in for the maker's outside licence library (namespace Welletec): a licence session. There is no licence key
// here, so every check refuses.

namespace Welletec;

/// <summary>
/// A licence session for a product. This stand-in has no licence to find: Login always answers
/// <see cref="ProtectStatus.Unavailable"/>.
/// </summary>
public class Protect
{
    private ProtectStatus _Status = ProtectStatus.Unavailable;

    /// <summary>
    /// Creates the session for the product and licence numbers.
    /// </summary>
    public Protect(int productNumber, int licenseNumber)
    {
    }

    /// <summary>
    /// Looks for the licence; none is ever found.
    /// </summary>
    public ProtectStatus Login()
    {
        _Status = ProtectStatus.Unavailable;
        return _Status;
    }

    /// <summary>
    /// Gets the status of the last login.
    /// </summary>
    public ProtectStatus GetStatus() => _Status;

    /// <summary>
    /// Ends the session.
    /// </summary>
    public void Logout()
    {
        _Status = ProtectStatus.Fail;
    }
}
