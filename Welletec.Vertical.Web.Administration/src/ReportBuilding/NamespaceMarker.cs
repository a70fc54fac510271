namespace Welletec.Vertical.Web.Administration.ReportBuilding;

/// <summary>
/// Marks the namespace that the server's ReportBuilderSession imports; no type of it is used. Has no
/// members.
/// </summary>
public static class NamespaceMarker
{
}
