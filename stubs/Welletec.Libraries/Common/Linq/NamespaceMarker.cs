// Stand-in for the maker's outside library Welletec.Common (namespace Welletec.Common.Linq). Part 007 imports the
// namespace (ObjectAttributesController.cs) but uses no type of it; this type only makes the namespace exist.

namespace Welletec.Common.Linq;

/// <summary>
/// Marks the namespace; has no members.
/// </summary>
public static class NamespaceMarker
{
}
