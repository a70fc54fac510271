namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Which version of a linked object the dynamic (effectivity) requests give back.
/// </summary>
public enum GetDynamicLinkedObjectsOutputMode
{
    /// <summary>
    /// The version the link points to.
    /// </summary>
    CurrentObject = 0,

    /// <summary>
    /// The versions that pass the effectivity rule.
    /// </summary>
    ObjectInEffectivity = 1
}
