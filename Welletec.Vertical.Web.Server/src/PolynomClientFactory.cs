/*
 * Builds a PolynomClient for the current HTTP request in the same way LoodsmanClientFactory builds
 * its client. The products kit manager, the HttpContext, the kit id from the request and the kit
 * itself must all be found, or InvalidOperationException is thrown. Unlike the Loodsman factory, a
 * kit with no Polynom web server address returns null instead of throwing, so callers must handle
 * a missing client.
 */
using System;
using System.Net.Http;
using Welletec.Vertical.Polynom;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Welletec.Vertical.Web.Server;

internal static class PolynomClientFactory
{
    public static PolynomClient? Create(IServiceProvider serviceProvider)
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

        var webServerAddress = productsKit.GetProductWebServer(Globals.PolynomId);
        if (string.IsNullOrEmpty(webServerAddress))
        {
            // Null means only that the kit lists no Polynom address. Every earlier missing piece
            // still throws.
            return null;
        }

        string? authHeader = httpContextAccessor.HttpContext.GetAuthorization();

        // Each call gets a new HttpClient that points at the kit's Polynom address and forwards
        // the incoming request's authorization value.
        return new PolynomClient(new HttpClient
        {
            DefaultRequestHeaders =
            {
                { Globals.CommonAuthHeader, authHeader }
            },
            BaseAddress = new Uri(webServerAddress)
        });
    }
}
