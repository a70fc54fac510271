/*
 * Role checks on a claims principal. A role claim matches when its value contains the given text,
 * ignoring case, and the administrator check accepts either of two role ids in hyphen-free "N"
 * format.
 */
using System.Security.Claims;

namespace Welletec.Vertical.Web.Server;

internal static class ClaimsPrincipalExtensions
{
	public static bool HasRole(this ClaimsPrincipal principal, string name)
	{
		// Each identity uses its own RoleClaimType, and a match is a substring match, so a role
		// value that merely embeds the id also counts.
		return principal
			.Identities
			.SelectMany(item => item.Claims.Where(claim => claim.Type == item.RoleClaimType))
			.Any(item => item.Value.Contains(name, StringComparison.OrdinalIgnoreCase));
	}

	public static bool HasAdministratorsRole(this ClaimsPrincipal principal)
	{
		return principal.HasRole(Globals.AdministratorsRoleId.ToString("N"))
			|| principal.HasRole(Globals.CadTpVerticalAdministratorsRoleId.ToString("N"));
	}

	public static string? GetUserName(this ClaimsPrincipal principal)
	{
		// Matches the literal claim type "name" and returns null when there is none.
		return principal.Claims.FirstOrDefault(claim => claim.Type == "name")?.Value;
	}
}
