using System;
using System.Net.Http;
using Welletec.Common.Web.Client;
using Welletec.Vertical.Web.Server.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Предоставляет методы для создания экземпляра OrganizationClient.
/// </summary>
public class OrganizationClientFactory
{
    /// <summary>
    /// Создает экземпляр OrganizationClient, используя указанный поставщик служб.
    /// </summary>
    /// <param name="serviceProvider">Поставщик служб, используемый для получения необходимых зависимостей.</param>
    /// <returns>Новый экземпляр OrganizationClient.</returns>
    /// <exception cref="InvalidOperationException">Возникает, если не удается получить необходимые зависимости.</exception>
    public static OrganizationClient Create(IServiceProvider serviceProvider)
    {
        // The organisation server address comes from server configuration, not from a products
        // kit.
        var serverConfig = serviceProvider.GetService<IServerConfig>();
        if (serverConfig is null)
        {
            throw new InvalidOperationException(Resources.FailedToGetServerParameters);
        }

        var httpContextAccessor = serviceProvider.GetService<IHttpContextAccessor>();
        if (httpContextAccessor?.HttpContext is null)
        {
            throw new InvalidOperationException(Resources.FailedToGetHttpContext);
        }

        // A new client is made on each call, with the base address taken from the common server's
        // remote address.
        var organisationWebServerHttpClient = new HttpClient(); 
        organisationWebServerHttpClient.BaseAddress = new Uri(serverConfig.CommonServer.RemoteAddress);
        var authHeader = httpContextAccessor.HttpContext.GetAuthorization();
        // The authorization header is forwarded only when present, so an anonymous request sends
        // no header at all.
        if (!string.IsNullOrEmpty(authHeader))
        {
            organisationWebServerHttpClient.DefaultRequestHeaders.Add(Globals.CommonAuthHeader, authHeader);
        }

        return new OrganizationClient(organisationWebServerHttpClient);
    }
}
