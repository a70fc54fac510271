namespace Welletec.Vertical.Core.StaticUtilities;

/// <summary>
/// Marks the namespace that ObjectAttributesController.cs imports without using a type of it. Has no members.
/// </summary>
public static class NamespaceMarker
{
}
