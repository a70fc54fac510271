// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Client):
// the organization client, which the server constructs but never calls.

namespace Welletec.Common.Web.Client;

/// <summary>
/// The client of the common server's organization structure; no part calls a member of it.
/// </summary>
public class OrganizationClient
{
    /// <summary>
    /// Creates the client over an HttpClient whose BaseAddress is the common server.
    /// </summary>
    public OrganizationClient(HttpClient httpClient)
    {
        HttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    }

    /// <summary>
    /// Gets the HttpClient the client sends its requests with.
    /// </summary>
    public HttpClient HttpClient { get; }
}
