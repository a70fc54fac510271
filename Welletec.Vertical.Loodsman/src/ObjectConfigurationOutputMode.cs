namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Output modes of the configuration tree (GetDynamicFullTreeInputDto.ObjectConfigurationOutputMode);
/// int constants, so they are assigned without a cast.
/// </summary>
public static class ObjectConfigurationOutputMode
{
    /// <summary>
    /// Only the children the objects own themselves.
    /// </summary>
    public const int OwnChildrenObjects = 1;
}
