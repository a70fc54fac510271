// Stand-in for the common server: sign-in tokens, products kits, profiles, token exchange and sessions.
using Welletec.Common.Web.DataModels;

namespace StandInServer.Common;

public static class CommonServer
{
    /// <summary>
    /// The header that names the server a token is exchanged for.
    /// </summary>
    public const string ProductServerHeader = "x-cas-product-server";

    public static void Map(WebApplication app)
    {
        RouteGroupBuilder api = app.MapGroup("/api/common");

        // Sign-in: a signed token for the user of Data/users.json; 401 {title, detail} for a wrong password.
        api.MapPost("/sign-in", (SignInRequest request, CommonStore store) =>
        {
            if (request == null || string.IsNullOrEmpty(request.UserName))
            {
                throw new StandInException(400, "Не указано имя пользователя");
            }

            lock (store.Sync)
            {
                CommonUser user = store.SignIn(request.UserName, request.Password);
                return new AuthResponseDto { AccessToken = store.IssueToken(user) };
            }
        });

        // The products kits, with "{self}" resolved to this stand-in's address (anonymous: the web
        // server reads them at start, outside any request).
        api.MapGet("/products-kits", (HttpRequest request, CommonStore store) =>
        {
            lock (store.Sync)
            {
                return store.Kits.Select(kit => CommonStore.Resolve(kit, request)).ToList();
            }
        });

        api.MapGet("/products-kits/{id:guid}", (Guid id, HttpRequest request, CommonStore store) =>
        {
            lock (store.Sync)
            {
                return CommonStore.Resolve(store.KitById(id), request);
            }
        });

        // The session of the caller's token: its products kit.
        api.MapGet("/auth/session", (HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                CommonUser user = store.Caller(context);
                return new UserSessionDto { ProductsKit = CommonStore.Resolve(store.KitById(user.ProductsKitId), context.Request) };
            }
        });

        // Token exchange: a new token of the caller's user for the server named by x-cas-product-server,
        // which must be a web server of the user's products kit; refusals answer AuthErrorDto.
        api.MapPost("/auth/exchange", (HttpContext context, CommonStore store) =>
        {
            lock (store.Sync)
            {
                CommonUser user = store.UserOfToken(CommonStore.BearerToken(context));
                if (user == null)
                {
                    return Results.Json(new AuthErrorDto { Error = "invalid_token", ErrorDescription = "Токен доступа недействителен или истёк." }, statusCode: 401);
                }

                string server = context.Request.Headers[ProductServerHeader].ToString();
                if (string.IsNullOrWhiteSpace(server))
                {
                    return Results.Json(new AuthErrorDto { Error = "invalid_request", ErrorDescription = $"Не указан заголовок {ProductServerHeader}." }, statusCode: 400);
                }

                ProductsKitDto kit = store.KitById(user.ProductsKitId);
                if (!(kit.Products ?? []).Any(product => product.WebServer?.Identifier == server))
                {
                    return Results.Json(new AuthErrorDto { Error = "invalid_server", ErrorDescription = $"Сервер '{server}' не входит в набор продуктов '{kit.Name}'." }, statusCode: 400);
                }

                return Results.Json(new AuthResponseDto { AccessToken = store.IssueToken(user) });
            }
        });

        ProfileEndpoints.Map(api.MapGroup("/profiles/{applicationId:guid}"));
    }

    public record SignInRequest(string UserName, string Password);
}
