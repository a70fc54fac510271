// Stand-in for the maker's outside library Welletec.Common.Web (namespace Welletec.Common.Web.ActionsResults). Part 006
// imports the namespace (RestoreSettingsAction.cs, RestoreTreeConfigurationsAction.cs) but uses no type of it; this type only
// makes the namespace exist.

namespace Welletec.Common.Web.ActionsResults;

/// <summary>
/// Marks the namespace; has no members.
/// </summary>
public static class NamespaceMarker
{
}
