namespace Welletec.Vertical.Web.Administration.Server;

/// <summary>
/// Marks the namespace that ActionExecutionContext imports; no type of 006 needs it. Has no members.
/// </summary>
internal static class NamespaceMarker
{
}
