// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Client):
// the client of the common server's profile store; the parts use it through Profile.
using Welletec.Common.Web.DataModels;

namespace Welletec.Common.Web.Client;

/// <summary>
/// The client of the common server's profiles: per application a shared profile and one per user,
/// each a tree of named nodes holding named parameters. Nodes are addressed by their path of names.
/// </summary>
public class ProfilesClient
{
    private readonly HttpClient _HttpClient;

    /// <summary>
    /// Creates the client over an HttpClient whose BaseAddress is the common server and which carries
    /// the caller's authorization header.
    /// </summary>
    public ProfilesClient(HttpClient httpClient)
    {
        _HttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    }

    internal Task OpenAsync(Guid applicationId, Guid? userId, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<object>(_HttpClient, HttpMethod.Get, Route(applicationId, userId, string.Empty, null), null, false, cancellationToken);

    internal async Task<bool> NodeExistsAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, CancellationToken cancellationToken) =>
        await CommonHttp.SendAsync<NodeDto>(_HttpClient, HttpMethod.Get, Route(applicationId, userId, "/node", path), null, true, cancellationToken) != null;

    internal Task EnsureNodeAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<NodeDto>(_HttpClient, HttpMethod.Put, Route(applicationId, userId, "/node", path), null, false, cancellationToken);

    internal async Task<List<string>> GetChildNodesAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, bool notFoundIsNull, CancellationToken cancellationToken) =>
        (await CommonHttp.SendAsync<List<NodeDto>>(_HttpClient, HttpMethod.Get, Route(applicationId, userId, "/node/children", path), null, notFoundIsNull, cancellationToken))
            ?.Select(item => item.Name).ToList();

    internal Task AddChildNodeAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, string name, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<NodeDto>(_HttpClient, HttpMethod.Post, Route(applicationId, userId, "/node/children", path), new NodeDto { Name = name }, false, cancellationToken);

    internal Task ClearChildNodesAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<object>(_HttpClient, HttpMethod.Delete, Route(applicationId, userId, "/node/children", path), null, false, cancellationToken);

    internal Task<List<ProfileParameterDto>> GetParametersAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<List<ProfileParameterDto>>(_HttpClient, HttpMethod.Get, Route(applicationId, userId, "/node/parameters", path), null, false, cancellationToken);

    internal Task<ProfileParameterDto> AddParameterAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, ProfileParameterDto parameter, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<ProfileParameterDto>(_HttpClient, HttpMethod.Post, Route(applicationId, userId, "/node/parameters", path), parameter, false, cancellationToken);

    internal Task<ProfileParameterDto> EnsureParameterAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, ProfileParameterDto parameter, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<ProfileParameterDto>(_HttpClient, HttpMethod.Put, Route(applicationId, userId, "/node/parameters", path), parameter, false, cancellationToken);

    internal Task<ProfileParameterDto> GetParameterAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, string name, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<ProfileParameterDto>(_HttpClient, HttpMethod.Get, Route(applicationId, userId, "/parameter", path, name), null, true, cancellationToken);

    internal Task<ProfileParameterDto> SetParameterValueAsync(Guid applicationId, Guid? userId, IReadOnlyList<string> path, string name, string value, CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<ProfileParameterDto>(_HttpClient, HttpMethod.Put, Route(applicationId, userId, "/parameter", path, name), new ValueDto { Value = value }, false, cancellationToken);

    /// <summary>
    /// api/common/profiles/{applicationId}{tail}?userId=..&amp;path=..&amp;path=..&amp;name=..
    /// </summary>
    private static string Route(Guid applicationId, Guid? userId, string tail, IReadOnlyList<string> path, string name = null)
    {
        var query = new List<(string, string)> { ("userId", userId?.ToString()) };
        query.AddRange((path ?? []).Select(item => ("path", item ?? string.Empty)));
        query.Add(("name", name));
        return $"api/common/profiles/{applicationId}{tail}" + CommonHttp.Query(query.ToArray());
    }

    private sealed class NodeDto
    {
        public string Name { get; set; }
    }

    private sealed class ValueDto
    {
        public string Value { get; set; }
    }
}
