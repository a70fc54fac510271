/*
 * Holds an owner type, a string owner id, and permissions; OwnerId has no default.
 */
namespace Welletec.Vertical.Core;

public class TechObjectSetPermissionRequest
{
    public PermissionOwnerType OwnerType { get; set; }

    public string OwnerId { get; set; }

    public TechPermissions Permissions { get; set; }
}
