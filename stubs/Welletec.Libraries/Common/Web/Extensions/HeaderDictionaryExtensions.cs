// Stand-in for the maker's outside library Welletec.Common.Web (namespace Welletec.Common.Web.Extensions): reading the
// bearer token of a request.
using Microsoft.AspNetCore.Http;

namespace Welletec.Common.Web.Extensions;

/// <summary>
/// Helpers for request headers.
/// </summary>
public static class HeaderDictionaryExtensions
{
    private const string BearerPrefix = "Bearer ";

    /// <summary>
    /// Returns the token text of the "Authorization: Bearer ..." header, or null if the header is
    /// missing or of another scheme.
    /// </summary>
    public static string GetJwtAccessToken(this IHeaderDictionary headers)
    {
        string value = headers.Authorization.ToString();
        return value.StartsWith(BearerPrefix, StringComparison.OrdinalIgnoreCase)
            ? value.Substring(BearerPrefix.Length).Trim()
            : null;
    }
}
