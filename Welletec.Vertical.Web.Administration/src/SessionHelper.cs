/*
 * Fetches the current user's session description by calling AuthenticationClient.GetSessionAsync
 * over an HttpClient created by the action context; the using declaration disposes that client
 * when the method returns.
 */
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using System;

namespace Welletec.Vertical.Web.Administration
{
    internal static class SessionHelper
    {
        public static async Task<UserSessionDto> GetSessionDescriptionAsync(ActionExecutionContext context, CancellationToken cancellationToken)
        {
            using var httpClient = context.CreateHttpClient(cancellationToken);
            var authenticationClient = new AuthenticationClient(httpClient);

            var session = await authenticationClient.GetSessionAsync(cancellationToken);

            return session;
        }
    }
}
