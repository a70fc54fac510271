// Stand-in for the maker's outside library Welletec.Common. The Core imports the namespace
// (001 TechVerificationMessageType.cs) but no part uses a type of it; this type only makes the
// namespace exist until the Welletec.Common.* stand-ins do.

namespace Welletec.Common;

/// <summary>
/// Marks the namespace; has no members.
/// </summary>
public static class NamespaceMarker
{
}
