/*
 * Holds an access token issued for one server, together with the common server address, and builds
 * authorized HttpClient instances for actions. The private constructor means instances come only
 * from Create, which exchanges the caller's token for one scoped to the given server identifier.
 */
using Welletec.Vertical.Core.DataModels;
using Welletec.Vertical.Web.Administration.Server;

namespace Welletec.Vertical.Web.Administration
{
    public class ActionExecutionContext
    {
        private readonly string _CommonServerAddress;

        private readonly string _AccessToken;

        private ActionExecutionContext(string accessToken, string commonServerAddress)
        {
            _AccessToken = accessToken;
            _CommonServerAddress = commonServerAddress;
        }

        public static async Task<ActionExecutionContext> Create(string serverIdentifier, string accessToken,
            string commonServerAddress, CancellationToken cancellationToken)
        {

            string resultAccessToken;
            // Any failure during the exchange, including cancellation, is replaced by
            // NotFoundException; the original exception is not kept as the inner exception.
            try
            {
                resultAccessToken = await ServerAccessTokenFactory.Create(
                accessToken, serverIdentifier, commonServerAddress, cancellationToken);
            }
            catch
            {
                throw new Welletec.NotFoundException(Resources.CurrentSessionNotFound);
            }

            return new(resultAccessToken, commonServerAddress);
        }

        /// <summary>
        /// Targets the common server address; OpenProfile uses this overload.
        /// </summary>
        public HttpClient CreateHttpClient(CancellationToken cancellationToken)
        {
            return CreateHttpClient(_CommonServerAddress, cancellationToken);
        }

        /// <summary>
        /// Every call builds a new HttpClient with a Bearer Authorization header and the given
        /// BaseAddress; new Uri rejects an address that is not a valid absolute URI.
        /// </summary>
        public HttpClient CreateHttpClient(string serverAddress, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(_AccessToken))
                throw new InvalidOperationException(@"Токен авторизации отсутствует.");

            var httpClient = new HttpClient
            {
                DefaultRequestHeaders =
                {
                    Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _AccessToken),
                },
                BaseAddress = new Uri(serverAddress),
            };
            return httpClient;
        }
    }
}
