// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Profiles):
// a node of a profile with its child nodes and parameters.
using Welletec.Common.Web.DataModels;

namespace Welletec.Common.Web.Profiles;

/// <summary>
/// A node of a profile. Its children and parameters are read from the server on each call.
/// </summary>
public sealed class ProfileNode
{
    internal ProfileNode(Profile profile, IReadOnlyList<string> path)
    {
        Profile = profile;
        Path = path.ToList();
        ChildNodes = new ProfileNodeChildNodes(this);
        Parameters = new ProfileNodeParameters(this);
    }

    /// <summary>
    /// Gets the node's name (empty for the profile's root).
    /// </summary>
    public string Name => Path.Count == 0 ? string.Empty : Path[^1];

    /// <summary>
    /// Gets the path of node names from the root to this node.
    /// </summary>
    public IReadOnlyList<string> Path { get; }

    /// <summary>
    /// Gets the node's child nodes.
    /// </summary>
    public ProfileNodeChildNodes ChildNodes { get; }

    /// <summary>
    /// Gets the node's parameters.
    /// </summary>
    public ProfileNodeParameters Parameters { get; }

    internal Profile Profile { get; }
}

/// <summary>
/// The child nodes of a profile node.
/// </summary>
public sealed class ProfileNodeChildNodes
{
    private readonly ProfileNode _Node;

    internal ProfileNodeChildNodes(ProfileNode node) => _Node = node;

    /// <summary>
    /// Gets all child nodes in the order they were added.
    /// </summary>
    public async Task<List<ProfileNode>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        Profile profile = _Node.Profile;
        List<string> names = await profile.Client.GetChildNodesAsync(profile.ApplicationId, profile.UserId, _Node.Path, false, cancellationToken);
        return names.Select(Child).ToList();
    }

    /// <summary>
    /// Removes all child nodes with everything under them.
    /// </summary>
    public Task ClearAsync(CancellationToken cancellationToken = default) =>
        _Node.Profile.Client.ClearChildNodesAsync(_Node.Profile.ApplicationId, _Node.Profile.UserId, _Node.Path, cancellationToken);

    /// <summary>
    /// Adds a child node; fails if the node already has a child of that name.
    /// </summary>
    public async Task<ProfileNode> AddAsync(string name, CancellationToken cancellationToken = default)
    {
        await _Node.Profile.Client.AddChildNodeAsync(_Node.Profile.ApplicationId, _Node.Profile.UserId, _Node.Path, name, cancellationToken);
        return Child(name);
    }

    /// <summary>
    /// Gets the child node of that name, adding it if missing.
    /// </summary>
    public async Task<ProfileNode> EnsureAsync(string name, CancellationToken cancellationToken = default)
    {
        ProfileNode child = Child(name);
        await _Node.Profile.Client.EnsureNodeAsync(_Node.Profile.ApplicationId, _Node.Profile.UserId, child.Path, cancellationToken);
        return child;
    }

    private ProfileNode Child(string name) => new(_Node.Profile, [.. _Node.Path, name]);
}

/// <summary>
/// The parameters of a profile node.
/// </summary>
public sealed class ProfileNodeParameters
{
    private readonly ProfileNode _Node;

    internal ProfileNodeParameters(ProfileNode node) => _Node = node;

    /// <summary>
    /// Gets all parameters in the order they were added.
    /// </summary>
    public async Task<List<ProfileParameter>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        Profile profile = _Node.Profile;
        List<ProfileParameterDto> items = await profile.Client.GetParametersAsync(profile.ApplicationId, profile.UserId, _Node.Path, cancellationToken);
        return items.Select(item => new ProfileParameter(profile, _Node.Path, item)).ToList();
    }

    /// <summary>
    /// Adds a parameter; fails if the node already has a parameter of that name.
    /// </summary>
    public async Task<ProfileParameter> AddAsync(ProfileParameterDto parameter, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(parameter);
        Profile profile = _Node.Profile;
        ProfileParameterDto dto = await profile.Client.AddParameterAsync(profile.ApplicationId, profile.UserId, _Node.Path, parameter, cancellationToken);
        return new ProfileParameter(profile, _Node.Path, dto);
    }

    /// <summary>
    /// Gets the parameter named parameter.Name, adding it with parameter's value and type if missing;
    /// an existing parameter keeps its value.
    /// </summary>
    public async Task<ProfileParameter> EnsureAsync(ProfileParameterDto parameter, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(parameter);
        Profile profile = _Node.Profile;
        ProfileParameterDto dto = await profile.Client.EnsureParameterAsync(profile.ApplicationId, profile.UserId, _Node.Path, parameter, cancellationToken);
        return new ProfileParameter(profile, _Node.Path, dto);
    }
}
