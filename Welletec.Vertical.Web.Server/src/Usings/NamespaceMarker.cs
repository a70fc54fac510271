namespace Welletec.Vertical.Web.Server.Usings;

/// <summary>
/// Marks the namespace that ObjectAttributesController.cs imports without using a type of it. Has no members.
/// </summary>
internal static class NamespaceMarker
{
}
