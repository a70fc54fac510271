/*
 * Builds a LoodsmanClient for the current HTTP request. It gets the products kit manager from the
 * service provider, reads the products kit id from the request's HttpContext, finds that kit and
 * the Loodsman web server address listed for it, and throws InvalidOperationException as soon as
 * any of these is missing. The client gets its own HttpClient that points at that address and
 * forwards the caller's authorization value.
 */
using System;
using System.Net.Http;
using Welletec.Vertical.Loodsman;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Welletec.Vertical.Web.Server;

internal static class LoodsmanClientFactory
{
    public static LoodsmanClient Create(IServiceProvider serviceProvider)
    {
        var productsKitsManager = serviceProvider.GetService<ProductsKitsManager>();
        if (productsKitsManager is null)
        {
            throw new InvalidOperationException(Resources.FailedToGetComplexParameters);
        }

        var httpContextAccessor = serviceProvider.GetService<IHttpContextAccessor>();
        if (httpContextAccessor?.HttpContext is null)
        {
            throw new InvalidOperationException(Resources.FailedToGetHttpContext);
        }

        var productsKitId = httpContextAccessor.HttpContext.GetProductsKitId();
        if (productsKitId is null)
        {
            throw new InvalidOperationException(Resources.FailedToDetermineProductsKit);
        }

        var productsKit = productsKitsManager.GetProductsKit(productsKitId.Value);
        if (productsKit is null)
        {
            throw new InvalidOperationException(Resources.FailedToDetermineProductsKit);
        }

        var webServerAddress = productsKit.GetProductWebServer(Globals.LoodsmanId);
        if (string.IsNullOrEmpty(webServerAddress))
        {
            throw new InvalidOperationException(Resources.FailedToDetermineLoodsmanLocation);
        }

        // The incoming request's authorization value is passed on, so calls to Loodsman carry the
        // same authorization as the request being served.
        string? authHeader = httpContextAccessor.HttpContext.GetAuthorization();

        // Each call creates a new HttpClient. new Uri throws UriFormatException if the kit's
        // address is not a valid absolute URI.
        return new LoodsmanClient(new HttpClient
        {
            DefaultRequestHeaders =
            {
                { Globals.CommonAuthHeader, authHeader }
            },
            BaseAddress = new Uri(webServerAddress)
        });
    }
}
