// Stand-in for the maker's outside library Welletec.Common.Web (namespace Welletec.Common.Web.ProfileSchemas). Part 007
// imports the namespace (TechSettingsManager.cs) but uses no type of it; this type only makes the namespace exist.

namespace Welletec.Common.Web.ProfileSchemas;

/// <summary>
/// Marks the namespace; has no members.
/// </summary>
public static class NamespaceMarker
{
}
