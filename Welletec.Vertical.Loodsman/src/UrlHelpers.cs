using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Builds the relative URLs of the clients.
/// </summary>
public static class UrlHelpers
{
    /// <summary>
    /// Joins the parts with "/", one slash at each joint; empty parts are skipped, a slash at the
    /// very start or end is kept ("api", "v5/" gives "api/v5/").
    /// </summary>
    public static string Concat(params string[] parts)
    {
        var sb = new StringBuilder();
        foreach (string part in parts)
        {
            if (string.IsNullOrEmpty(part))
            {
                continue;
            }
            if (sb.Length == 0)
            {
                sb.Append(part);
                continue;
            }
            bool leftSlash = sb[^1] == '/';
            bool rightSlash = part[0] == '/';
            if (leftSlash && rightSlash)
            {
                sb.Append(part, 1, part.Length - 1);
            }
            else
            {
                if (!leftSlash && !rightSlash)
                {
                    sb.Append('/');
                }
                sb.Append(part);
            }
        }
        return sb.ToString();
    }
}
