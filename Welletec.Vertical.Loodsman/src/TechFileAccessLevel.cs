namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Access level of the current user to an object, as the server sends it; below Edit the object
/// is read-only.
/// </summary>
public enum TechFileAccessLevel
{
    /// <summary>
    /// The object may be changed.
    /// </summary>
    Edit = 2
}
