// Stand-in for the PLM server's web API: maps /api/v5/<Area>/<method> onto the in-memory store.
using System.IdentityModel.Tokens.Jwt;

namespace StandInServer.Plm;

public static class PlmServer
{
    public static void Map(WebApplication app)
    {
        RouteGroupBuilder api = app.MapGroup("/api/v5");
        api.AddEndpointFilter((context, next) =>
        {
            SessionCheckout.Value = int.TryParse(context.HttpContext.Request.Cookies[CheckoutCookie], out int id) ? id : 0;
            return next(context);
        });
        MetadataEndpoints.Map(api);
        ObjectInfoEndpoints.Map(api.MapGroup("/ObjectInfo"));
        EditObjectEndpoints.Map(api.MapGroup("/EditObject"));
        PdmEndpoints.Map(api.MapGroup("/Pdm"));
        CheckOutEndpoints.Map(api.MapGroup("/CheckOut"));
        FileEndpoints.Map(api.MapGroup("/File"));
        OrgStructureEndpoints.Map(api);
        ConfigurationEndpoints.Map(api);
    }

    /// <summary>
    /// The cookie that keeps the checkout a session connected to (connect-to-check-out sets it).
    /// </summary>
    public const string CheckoutCookie = "plm-checkout";

    /// <summary>
    /// The checkout the session of the current request works in, 0 if none.
    /// </summary>
    public static readonly AsyncLocal<int> SessionCheckout = new();

    /// <summary>
    /// The name of the caller: the name claim of the bearer token the request carries (read, not checked:
    /// the PLM server trusts the common server's token), or "admin" without one.
    /// </summary>
    public static string UserName(HttpContext context)
    {
        string header = context.Request.Headers.Authorization.ToString();
        string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : header.Trim();
        var handler = new JwtSecurityTokenHandler();
        if (token.Length == 0 || !handler.CanReadToken(token))
        {
            return "admin";
        }

        JwtSecurityToken jwt = handler.ReadJwtToken(token);
        return jwt.Claims.FirstOrDefault(claim => claim.Type is "name" or "unique_name" or System.Security.Claims.ClaimTypes.Name)?.Value ?? "admin";
    }
}
