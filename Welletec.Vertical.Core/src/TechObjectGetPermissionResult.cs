/*
 * Holds an owner type, an optional string owner id, and a permissions value.
 */
namespace Welletec.Vertical.Core;

public class TechObjectGetPermissionResult
{
    public PermissionOwnerType OwnerType { get; set; }

    public string? OwnerId { get; set; }

    public TechPermissions Permissions { get; set; }
}
