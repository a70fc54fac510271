/*
 * Reads per-request values from the HTTP context: the database configuration of a products kit
 * stored in Items, the raw authorization header, and the user and products-kit ids. Both id
 * getters try the signed-in user's claims first, then decode the JWT access token from the request
 * headers. They return null whenever the value is absent or not a Guid.
 */
using Welletec.Common.Web.Extensions;
using Microsoft.AspNetCore.Http;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace Welletec.Vertical.Web.Server;

internal static class HttpContextExtensions
{
	public static string GetDatabaseName(this HttpContext httpContext)
	{
		// Returns empty when Items holds no ProductsKit under "productsKit", or the kit has no
		// database info for the queried product id.
		if (httpContext.Items.TryGetValue("productsKit", out object? value)
			&& value is ProductsKit productsKit)
		{
			return productsKit.GetProductDatabaseInfo(Globals.LoodsmanId)?.Configuration ?? string.Empty;
		}

		return string.Empty;
	}

	public static string GetAuthorization(this HttpContext httpContext)
	{
		return httpContext.Request.Headers[Globals.CommonAuthHeader].ToString();
	}

	public static Guid? GetUserId(this HttpContext httpContext)
	{
		// This is the literal claim type "nameidentifier", not the ClaimTypes.NameIdentifier URI.
		var nameIdentifier = httpContext.User.FindFirstValue("nameidentifier");

		if (!string.IsNullOrWhiteSpace(nameIdentifier) &&
			Guid.TryParse(nameIdentifier, out var guid))
		{
			return guid;
		}

		var token = httpContext.Request.Headers.GetJwtAccessToken();

		if (string.IsNullOrEmpty(token))
			return null;

		// ReadJwtToken throws on a malformed token instead of returning null, so a garbled header
		// surfaces as an exception.
		var jwtToken = new JwtSecurityTokenHandler().ReadJwtToken(token);

		if (jwtToken?.Claims is null)
			return null;

		nameIdentifier = jwtToken.Claims.FirstOrDefault(item => item.Type == "nameidentifier")?.Value;

		if (string.IsNullOrWhiteSpace(nameIdentifier) || !Guid.TryParse(nameIdentifier, out guid))
			return null;

		return guid;
	}

	public static Guid? GetProductsKitId(this HttpContext httpContext)
	{
		// Follows the same claim-then-token fallback as GetUserId, using the "pkid" claim.
		var productsKitId = httpContext.User.FindFirstValue("pkid");

		if (!String.IsNullOrWhiteSpace(productsKitId) &&
			Guid.TryParse(productsKitId, out var guid))
		{
			return guid;
		}

		var token = httpContext.Request.Headers.GetJwtAccessToken();

		if (string.IsNullOrEmpty(token))
			return null;

		var jwtToken = new JwtSecurityTokenHandler().ReadJwtToken(token);

		if (jwtToken?.Claims is null)
			return null;

		productsKitId = jwtToken.Claims.FirstOrDefault(item => item.Type == "pkid")?.Value;

		if (string.IsNullOrWhiteSpace(productsKitId))
			return null;

		if (!Guid.TryParse(productsKitId, out guid))
			return null;

		return guid;
	}
}
