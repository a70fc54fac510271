/*
 * Holds an owner type, a Guid owner id, and a description.
 */
namespace Welletec.Vertical.Core;

public class TechObjectSetPermissionResult
{
    public PermissionOwnerType OwnerType { get; set; }

    public Guid OwnerId { get; set; }

    public string Description { get; set; }
}
