/*
 * Builds a ProfilesClient for the current HTTP request by pointing a new HttpClient at the
 * configured common server address and passing on the caller's authorization header. It throws
 * InvalidOperationException when the server config or the current HttpContext cannot be resolved.
 */
using System;
using System.Net.Http;
using Welletec.Common.Web.Client;
using Welletec.Vertical.Web.Server.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Welletec.Vertical.Web.Server
{
	internal static class ProfilesClientFactory
	{
		public static ProfilesClient Create( IServiceProvider serviceProvider )
		{
			var serverConfig = serviceProvider.GetService<IServerConfig>();
			if ( serverConfig == null )
				throw new InvalidOperationException( Resources.FailedToGetServerParameters );

			var httpContextAccessor = serviceProvider.GetService<IHttpContextAccessor>();
			if ( httpContextAccessor?.HttpContext == null )
				throw new InvalidOperationException( Resources.FailedToGetHttpContext );

			var httpClient = new HttpClient();
			httpClient.BaseAddress = new Uri( serverConfig.CommonServer.RemoteAddress );

			// A missing or empty authorization value gives a client without the auth header
			// instead of an error.
			var header = httpContextAccessor.HttpContext.GetAuthorization();
			if ( !string.IsNullOrEmpty( header ) )
				httpClient.DefaultRequestHeaders.Add( Globals.CommonAuthHeader, header );

			return new ProfilesClient( httpClient );
		}
	}
}
