// Stand-in for the maker's outside library attribute Welletec.DisplayNameAttribute.

using System.Reflection;

namespace Welletec;

/// <summary>
/// Gives a member a display text taken from a static string property of a resources class.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class DisplayNameAttribute : Attribute
{
    private readonly Type _ResourceType;
    private readonly string _Key;

    public DisplayNameAttribute(Type resourceType, string key)
    {
        _ResourceType = resourceType;
        _Key = key;
    }

    /// <summary>
    /// Gets the value of the static property named by the key (public or not); the key itself if
    /// there is no such string property.
    /// </summary>
    public string DisplayName =>
        _ResourceType.GetProperty(_Key, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null) as string ?? _Key;
}
