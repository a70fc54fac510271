// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Profiles):
// a profile of the common server's profile store, opened per application and user.
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;

namespace Welletec.Common.Web.Profiles;

/// <summary>
/// A profile: the shared profile of an application (no user) or a user's own profile; a tree of
/// named nodes holding named parameters, addressed by paths of node names.
/// </summary>
public sealed class Profile
{
    private Profile(ProfilesClient client, Guid applicationId, Guid? userId)
    {
        Client = client;
        ApplicationId = applicationId;
        UserId = userId;
    }

    /// <summary>
    /// Gets the application the profile belongs to.
    /// </summary>
    public Guid ApplicationId { get; }

    /// <summary>
    /// Gets the user whose profile it is, or null for the application's shared profile.
    /// </summary>
    public Guid? UserId { get; }

    internal ProfilesClient Client { get; }

    /// <summary>
    /// Opens (creating it if it is new) the application's shared profile (userId null) or the user's profile.
    /// </summary>
    public static async Task<Profile> OpenAsync(ProfilesClient client, Guid applicationId, Guid? userId = null, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        await client.OpenAsync(applicationId, userId, cancellationToken);
        return new Profile(client, applicationId, userId);
    }

    /// <summary>
    /// Opens the application's shared profile (the form whose token parameter is named "ct").
    /// </summary>
    public static Task<Profile> OpenAsync(ProfilesClient client, Guid applicationId, CancellationToken ct) =>
        OpenAsync(client, applicationId, null, ct);

    /// <summary>
    /// Gets the parameter at a path (node names, then the parameter's name), or null if there is none.
    /// </summary>
    public async Task<ProfileParameter> GetParameterAsync(List<string> path, CancellationToken cancellationToken = default)
    {
        if (path == null || path.Count == 0)
        {
            throw new ArgumentException("The path of a parameter must end with its name.", nameof(path));
        }

        List<string> nodePath = path.Take(path.Count - 1).ToList();
        ProfileParameterDto dto = await Client.GetParameterAsync(ApplicationId, UserId, nodePath, path[^1], cancellationToken);
        return dto == null ? null : new ProfileParameter(this, nodePath, dto);
    }

    /// <summary>
    /// Gets the node at a path, or null if there is none.
    /// </summary>
    public async Task<ProfileNode> GetNodeAsync(List<string> path, CancellationToken cancellationToken = default) =>
        await Client.NodeExistsAsync(ApplicationId, UserId, path ?? [], cancellationToken) ? new ProfileNode(this, path ?? []) : null;

    /// <summary>
    /// Gets the child nodes of the node at a path, or null if there is no such node.
    /// </summary>
    public async Task<List<ProfileNode>> GetNodesAsync(List<string> path, CancellationToken cancellationToken = default)
    {
        List<string> names = await Client.GetChildNodesAsync(ApplicationId, UserId, path ?? [], true, cancellationToken);
        return names?.Select(name => new ProfileNode(this, [.. path ?? [], name])).ToList();
    }

    /// <summary>
    /// Gets the node at a path, creating the missing nodes along it.
    /// </summary>
    public async Task<ProfileNode> EnsureNodeAsync(List<string> path, CancellationToken cancellationToken = default)
    {
        await Client.EnsureNodeAsync(ApplicationId, UserId, path ?? [], cancellationToken);
        return new ProfileNode(this, path ?? []);
    }

    /// <summary>
    /// Gets the parameter named parameter.Name in the node at a path, creating the missing nodes and,
    /// if the parameter is new, the parameter with parameter.Value and parameter.ValueType; an
    /// existing parameter keeps its value.
    /// </summary>
    public async Task<ProfileParameter> EnsureParameterAsync(List<string> path, ProfileParameterDto parameter, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(parameter);
        ProfileParameterDto dto = await Client.EnsureParameterAsync(ApplicationId, UserId, path ?? [], parameter, cancellationToken);
        return new ProfileParameter(this, path ?? [], dto);
    }
}
