/*
 * Reads and writes access rights on a Loodsman object for a TechObject owner. It translates
 * between owners identified by SSO guid and Loodsman subject ids, and between two access-level
 * scales. Reading fetches users, posts, units and the object's privileges concurrently, maps each
 * privilege to its owner's SsoGuid and drops those without one. Writing resolves the requested
 * owners by SSO guid and turns each unresolved one into a warning. It then repeats every resolved
 * subject over all objects linked to the owner and sends one grant request. The only shared state
 * is _Owner; each call builds its own lookups.
 */
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectPermissionsSource(TechObject owner) : ITechObjectPermissionsSource
{
    private readonly TechObject _Owner = owner;

    /// <summary>
    /// Maps a Loodsman privilege level to the integer handed to the TechPermissions constructor: 1
    /// stays 1, 2 becomes 3, 3 becomes 1024, and any other value, including 0, becomes 0.
    /// </summary>
    private static int ConvertAccessLevel(int accessLevel) => accessLevel switch
    {
        1 => 1,
        2 => 3,
        3 => 1024,
        _ => 0
    };

    /// <summary>
    /// AllAccess is tested first, so it yields 3 whatever the other flags are. Read plus change
    /// yields 2, read alone yields 1, and anything else, such as change without read, yields 0. The
    /// two overloads are not inverses: a level 2 written here is read back through the other
    /// overload as 3.
    /// </summary>
    private static int ConvertAccessLevel(TechPermissions permissions) => permissions switch
    {
        { AllAccess: true } => 3,
        { CanRead: true, CanChange: true } => 2,
        { CanRead: true } => 1,
        _ => 0
    };

    /// <summary>
    /// Loodsman subject codes are user 0, group 1 and department 2. They must stay in step with
    /// ConvertToVerticalSubjectType and with the type switch in GetPermissions. Any other enum
    /// value throws.
    /// </summary>
    private static int ConvertToLoodsmanSubjectType(PermissionOwnerType ownerType)
    {
        return ownerType switch
        {
            PermissionOwnerType.Group => 1,
            PermissionOwnerType.Department => 2,
            PermissionOwnerType.User => 0,
            _ => throw new ArgumentOutOfRangeException(Resources.UnknownOwnerType)
        };
    }

    /// <summary>
    /// Caps the requested level at the level reported for the linked object. For example, a request
    /// of 3 on an object at 2 gives 2, while a request of 1 stays 1, so a grant never exceeds
    /// obj.AccessLevel.
    /// </summary>
    private static int CheckAndCorrectAccessLevel(GrantRightsItemDto right, GetAllLinkedObjectsOutputDto obj)
    {
        int accessLevel = right.Access;

        if (accessLevel > obj.AccessLevel)
        {
            accessLevel = obj.AccessLevel;
        }

        return accessLevel;
    }

    /// <summary>
    /// Inverse of ConvertToLoodsmanSubjectType. In GetPermissions it only ever sees types 0 to 2,
    /// because any other type has a null SsoGuid and is filtered out before this runs.
    /// </summary>
    private static PermissionOwnerType ConvertToVerticalSubjectType(int ownerType)
    {
        return ownerType switch
        {
            0 => PermissionOwnerType.User,
            1 => PermissionOwnerType.Group,
            2 => PermissionOwnerType.Department,
            _ => throw new ArgumentOutOfRangeException(Resources.UnknownOwnerType)
        };
    }

    /// <summary>
    /// All four requests start before the single await, so they run concurrently. If any one fails,
    /// WhenAll rethrows and no list is returned.
    /// </summary>
    private async Task<ICollection<TechObjectGetPermissionResult>> GetPermissions(CancellationToken cancellationToken)
    {
        Task<ICollection<GetUserListOutputDto>> userListTask = _Owner.Repository.LoodsmanClient.Metadata.GetUserListOutputAsync(cancellationToken);
        Task<ICollection<PostDto>> postsTask = _Owner.Repository.LoodsmanClient.OrgStructure.PostsAsync(cancellationToken);
        Task<ICollection<UnitDto>> unitsTask = _Owner.Repository.LoodsmanClient.OrgStructure.UnitsAsync(cancellationToken);
        Task<ICollection<GetInfoAboutVersionsPrivileges2OutputDto>> privilegesTask = _Owner.Repository.LoodsmanClient.ObjectPrivileges.GetInfoAboutVersionsPrivileges2(_Owner.Id.ToString(), cancellationToken);
        await Task.WhenAll(userListTask, postsTask, unitsTask, privilegesTask);

        // These lookups are keyed by Loodsman id; ToDictionary throws if a list repeats an id.
        var usersById = userListTask.Result.ToDictionary(user => user.Id);
        var postById = postsTask.Result.ToDictionary(post => post.Id);
        var unitsById = unitsTask.Result.ToDictionary(unit => unit.Id);

        // Entries whose owner has a null or blank SsoGuid are dropped, so the result can be
        // shorter than the privilege list and owners are reported only by SSO guid.
        return privilegesTask.Result
            .Select(privilegy =>
            {
                int type = privilegy.Type;
                int id = privilegy.Id;
                int access = privilegy.AccessLevel;
                // The privilege type chooses the directory to search. An id missing from that
                // directory, or a type other than 0 to 2, gives null.
                string? ssoGuid = privilegy.Type switch
                {
                    0 => usersById.GetValueOrDefault(privilegy.Id)?.SsoGuid,
                    1 => postById.GetValueOrDefault(privilegy.Id)?.SsoGuid,
                    2 => unitsById.GetValueOrDefault(privilegy.Id)?.SsoGuid,
                    _ => null
                };

                return (type, id, access, ssoGuid);
            })
            .Where(item => !string.IsNullOrWhiteSpace(item.ssoGuid))
            .Select(item => new TechObjectGetPermissionResult
            {
                OwnerId = item.ssoGuid!,
                OwnerType = ConvertToVerticalSubjectType(item.type),
                Permissions = new TechPermissions(ConvertAccessLevel(item.access))
            })
            .ToList();
    }

    /// <summary>
    /// An empty request returns at once without any remote call. The returned list holds only the
    /// warnings for owners that could not be resolved, not the outcome of the grant.
    /// </summary>
    private async Task<List<TechObjectSetPermissionResult>> SetPermissions(List<TechObjectSetPermissionRequest> permission, CancellationToken cancellationToken)
    {
        GrantRightsForObjects2InputDto request = new();
        List<TechObjectSetPermissionResult> warnings = [];
        if (permission.Count == 0)
        {
            return warnings;
        }

        ICollection<GrantRightsItemDto> permissionsDtos = await FillPermissions(permission, warnings, cancellationToken);

        // Each linked object later receives one grant item per resolved subject, keyed by the
        // object's version id.
        var objectsResults = await _Owner.Repository.LoodsmanClient.ObjectInfo.GetAllLinkedObjectsAsync(_Owner.Id.ToString(), cancellationToken);

        foreach (var obj in objectsResults)
        {
            FillObjectPermissions(obj, permissionsDtos, request);
        }

        // A single call carries every item; if it throws, the collected warnings are never
        // returned.
        await _Owner.Repository.LoodsmanClient.ObjectPrivileges.GrantRightsForObjects2(request, cancellationToken);

        return warnings;
    }

    /// <summary>
    /// Resolves each requested SSO owner to a Loodsman subject id. Ids are grouped by owner type
    /// with duplicates removed, and only the types that occur are queried, concurrently. The output
    /// follows the input order, so a repeated request yields repeated grant items.
    /// </summary>
    private async Task<ICollection<GrantRightsItemDto>> FillPermissions(List<TechObjectSetPermissionRequest> permissions, List<TechObjectSetPermissionResult> warnings, CancellationToken cancellationToken)
    {
        var groups = permissions.GroupBy(p => p.OwnerType).ToDictionary(g => g.Key, g => g.Select(p => p.OwnerId).Distinct().ToList());

        Task<ICollection<UserDto>>? usersTask = null;
        Task<ICollection<PostDto>>? postsTask = null;
        Task<ICollection<UnitDto>>? unitsTask = null;

        if (groups.TryGetValue(PermissionOwnerType.User, out var userSsoList) && userSsoList.Count > 0)
        {
            usersTask = _Owner.Repository.LoodsmanClient.OrgStructure.UsersBySsoGuidsAsync(new GetObjectsBySsoRequestDto { SsoGuids = userSsoList }, cancellationToken);
        }

        if (groups.TryGetValue(PermissionOwnerType.Group, out var postSsoList) && postSsoList.Count > 0)
        {
            postsTask = _Owner.Repository.LoodsmanClient.OrgStructure.PostsBySsoGuidsAsync(new GetObjectsBySsoRequestDto { SsoGuids = postSsoList }, cancellationToken);
        }

        if (groups.TryGetValue(PermissionOwnerType.Department, out var unitSsoList) && unitSsoList.Count > 0)
        {
            unitsTask = _Owner.Repository.LoodsmanClient.OrgStructure.UnitsBySsoGuidsAsync(new GetObjectsBySsoRequestDto { SsoGuids = unitSsoList }, cancellationToken);
        }

        var tasks = new List<Task>();
        if (usersTask != null)
        {
            tasks.Add(usersTask);
        }

        if (postsTask != null)
        {
            tasks.Add(postsTask);
        }

        if (unitsTask != null)
        {
            tasks.Add(unitsTask);
        }

        if (tasks.Count > 0)
        {
            await Task.WhenAll(tasks);
        }

        // Types that were not queried become empty collections, so their lookups below simply
        // miss.
        ICollection<UserDto> usersSso = usersTask?.Result ?? [];
        ICollection<PostDto> postsSso = postsTask?.Result ?? [];
        ICollection<UnitDto> unitsSso = unitsTask?.Result ?? [];

        // User lookups use a parsed Guid as the key, while posts and units are matched on OwnerId
        // as an exact, case-sensitive string. ToDictionary throws on a duplicate SsoGuid.
        var usersRes = usersSso.ToDictionary(user => user.SsoGuid);
        var postsRes = postsSso.ToDictionary(user => user.SsoGuid);
        var unitsRes = unitsSso.ToDictionary(user => user.SsoGuid);

        List<GrantRightsItemDto> permissionsDtos = [];
        foreach (var permission in permissions)
        {
            switch (permission.OwnerType)
            {
                case PermissionOwnerType.Group:
                    if (!postsRes.TryGetValue(permission.OwnerId, out var post))
                    {
                        warnings.Add(CreateWarning(permission, Resources.PostNotFoundWhenAssigningAccess));
                        // Records the warning and moves on to the next permission, the same
                        // outcome as the else branch for users.
                        continue;
                    }

                    permissionsDtos.Add(CreateGrantRightsDto(permission, post.Id));
                    break;
                case PermissionOwnerType.Department:
                    if (!unitsRes.TryGetValue(permission.OwnerId, out var unit))
                    {
                        warnings.Add(CreateWarning(permission, Resources.UnitNotFoundWhenAssigningAccess));
                        continue;
                    }

                    permissionsDtos.Add(CreateGrantRightsDto(permission, unit.Id));
                    break;
                case PermissionOwnerType.User:
                    // Guid.Parse throws FormatException for an OwnerId that is not a guid. Because
                    // CreateWarning parses the same way, any user id, and any id that produces a
                    // warning, must be a guid string.
                    if (!usersRes.TryGetValue(Guid.Parse(permission.OwnerId), out var user))
                    {
                        warnings.Add(CreateWarning(permission, Resources.UserNotFoundWhenAssigningAccess));
                    }
                    else
                    {
                        permissionsDtos.Add(CreateGrantRightsDto(permission, user.Id));
                    }
                    break;
                default:
                    // Reached only after the lookups for the known types have already run.
                    throw new ArgumentOutOfRangeException(Resources.UnknownOwnerType);
            }
        }
        return permissionsDtos;
    }

    /// <summary>
    /// The warning reports the owner as a parsed Guid, so OwnerId must be a guid string here.
    /// </summary>
    private TechObjectSetPermissionResult CreateWarning(TechObjectSetPermissionRequest permission, string message) => new()
    {
        OwnerId = Guid.Parse(permission.OwnerId),
        OwnerType = permission.OwnerType,
        Description = message
    };

    /// <summary>
    /// Builds a template item without a VersionId. FillObjectPermissions copies it for each linked
    /// object and sets the version there.
    /// </summary>
    private GrantRightsItemDto CreateGrantRightsDto(TechObjectSetPermissionRequest permission, int id) => new()
    {
        Access = ConvertAccessLevel(permission.Permissions),
        SubjectId = id,
        SubjectType = ConvertToLoodsmanSubjectType(permission.OwnerType)
    };

    /// <summary>
    /// Appends one item per subject for this object, so 2 subjects and 3 linked objects leave 6
    /// items in the request. The template items in users are left unchanged.
    /// </summary>
    private void FillObjectPermissions(GetAllLinkedObjectsOutputDto obj, ICollection<GrantRightsItemDto> users, GrantRightsForObjects2InputDto request)
    {
        request.Objects.AddRange(users.Select(user => new GrantRightsItemDto
        {
            Access = CheckAndCorrectAccessLevel(user, obj),
            SubjectId = user.SubjectId,
            SubjectType = user.SubjectType,
            VersionId = obj.IdVersion,
        }));
    }

    /// <summary>
    /// The explicit interface members forward to the private implementations.
    /// </summary>
    async Task<ICollection<TechObjectGetPermissionResult>> ITechObjectPermissionsSource.GetPermissions(CancellationToken cancellationToken)
    {
        return await GetPermissions(cancellationToken);
    }

    async Task<List<TechObjectSetPermissionResult>> ITechObjectPermissionsSource.SetPermissions(List<TechObjectSetPermissionRequest> permissions, CancellationToken cancellationToken)
    {
        return await SetPermissions(permissions, cancellationToken);
    }
}
