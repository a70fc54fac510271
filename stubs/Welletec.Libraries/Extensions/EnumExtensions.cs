// Stand-in for the maker's outside library Welletec.Extensions.

using System.Reflection;

namespace Welletec.Extensions;

/// <summary>
/// Helpers for enumeration values.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Returns the text of the <see cref="DisplayNameAttribute"/> of the value's member (of any
    /// member with that value when several share it), or the member name if none has one.
    /// </summary>
    public static string GetDisplayName(this Enum value)
    {
        foreach (var field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.GetValue(null).Equals(value) && field.GetCustomAttribute<DisplayNameAttribute>() is { } attribute)
            {
                return attribute.DisplayName;
            }
        }

        return value.ToString();
    }
}
