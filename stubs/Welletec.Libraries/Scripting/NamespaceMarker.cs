// Stand-in for the maker's outside library Welletec.Scripting. The Core imports the namespace
// (001 ITechScriptEngine.cs) but no part uses a type of it; this type only makes the namespace exist.

namespace Welletec.Scripting;

/// <summary>
/// Marks the namespace; has no members.
/// </summary>
public static class NamespaceMarker
{
}
