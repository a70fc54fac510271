// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Client):
// the token exchange and the session description.
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Common.Web.DataModels;

namespace Welletec.Common.Web.Client;

/// <summary>
/// The client of the common server's authentication calls. The HttpClient carries the caller's
/// "Authorization: Bearer &lt;token&gt;" header (and, for the exchange, "x-cas-product-server").
/// </summary>
public class AuthenticationClient
{
    private readonly HttpClient _HttpClient;

    /// <summary>
    /// Creates the client over an HttpClient whose BaseAddress is the common server.
    /// </summary>
    public AuthenticationClient(HttpClient httpClient)
    {
        _HttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    }

    /// <summary>
    /// Exchanges the caller's token for a token of the same user for the server named by the header
    /// "x-cas-product-server". Gives an AuthResponseDto on success and an AuthErrorDto when the server
    /// refuses (Auth2RequestDto and Auth2RegistrationRequestDto would ask for a second factor).
    /// </summary>
    public async Task<object> ExchangeAsync(CancellationToken cancellationToken)
    {
        using HttpResponseMessage response = await CommonHttp.SendAsync(_HttpClient, HttpMethod.Post, "api/common/auth/exchange", null, cancellationToken);
        if (response.IsSuccessStatusCode)
        {
            return await response.Content.ReadFromJsonAsync<AuthResponseDto>(CommonHttp.Json, cancellationToken);
        }

        string text = await response.Content.ReadAsStringAsync(cancellationToken);
        AuthErrorDto error = null;
        try
        {
            error = JsonSerializer.Deserialize<AuthErrorDto>(text, CommonHttp.Json);
        }
        catch (JsonException)
        {
        }

        if (string.IsNullOrEmpty(error?.ErrorDescription))
        {
            error = new AuthErrorDto { Error = error?.Error ?? ((int)response.StatusCode).ToString(), ErrorDescription = CommonHttp.ErrorMessage(text, response) };
        }

        return error;
    }

    /// <summary>
    /// Gets the session of the caller's token: its products kit with the products' servers and databases.
    /// </summary>
    public Task<UserSessionDto> GetSessionAsync(CancellationToken cancellationToken) =>
        CommonHttp.SendAsync<UserSessionDto>(_HttpClient, HttpMethod.Get, "api/common/auth/session", null, false, cancellationToken);
}
