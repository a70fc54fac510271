namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Modes of the object properties request (ObjectInfo.GetPropObjectsAsync).
/// </summary>
public enum LoodsmanTranslationNamedParamsObject
{
    /// <summary>
    /// The object's properties with its attributes and links.
    /// </summary>
    AttributesAndLinks = 1
}
