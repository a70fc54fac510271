/*
 * Exchanges a personal bearer token for a new one tied to a given server by calling
 * AuthenticationClient.ExchangeAsync against the supplied base address. The server identifier
 * travels in the x-cas-product-server header alongside the bearer token. Only an authentication
 * response yields a token. A request for a second factor or for its registration, an error
 * response, or any failure during the call ends in InvalidOperationException.
 */
using System.Net.Http.Headers;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;

namespace Welletec.Vertical.Web.Administration;

public static class ServerAccessTokenFactory
{
    /// <summary>
    /// Создает новый токен ОСА для текущего сервера
    /// </summary>
    /// <param name="accessToken">персональный токен ОСА</param>
    /// <param name="serverIdentifier">Идентификатор сервера</param>
    /// <param name="commonServerAddress">адрес ОСА</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Новый токен ОСА</returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static async Task<string> Create(string accessToken, string serverIdentifier, string commonServerAddress, CancellationToken cancellationToken)
    {
        var newAccessToken = string.Empty;
        try
        {
            var httpClient = new HttpClient { BaseAddress = new Uri(commonServerAddress) };
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            httpClient.DefaultRequestHeaders.Add("x-cas-product-server", serverIdentifier);
            var client = new AuthenticationClient(httpClient);

            // The runtime type of the exchange result decides the outcome; a result that matches
            // none of the cases leaves newAccessToken as the empty string, which is then returned.
            switch (await client.ExchangeAsync(cancellationToken))
            {
                case AuthResponseDto response:
                    newAccessToken = response.AccessToken;
                    break;
                case Auth2RequestDto:
                    throw new InvalidOperationException("Требуется двухфакторная аутентификация.");
                case Auth2RegistrationRequestDto:
                    throw new InvalidOperationException("Требуется регистрация второго фактора аутентификации.");
                case AuthErrorDto error:
                    throw new InvalidOperationException(error.ErrorDescription);
            }
        }
        catch (Exception e)
        {
            // The exceptions thrown by the cases above are caught here as well, so callers see
            // this generic exchange-failure message with the specific reason in InnerException.
            throw new InvalidOperationException($"Не удалось обменять токен авторизации в ОСА.", e);
        }

        return newAccessToken;
    }
}
