namespace Welletec.Vertical.Core.Metadata;

/// <summary>
/// Marks the namespace that the administration actions import (RestorePresentationModelsAction.cs) without using a type
/// of it. Has no members.
/// </summary>
public static class NamespaceMarker
{
}
