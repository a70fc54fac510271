// Stand-in for the maker's outside library Welletec.Extensions.

namespace Welletec.Extensions;

/// <summary>
/// Helpers for sequences.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Returns the index of the first element equal to <paramref name="item"/>, or -1.
    /// </summary>
    public static int IndexOf<T>(this IEnumerable<T> source, T item)
    {
        var index = 0;
        foreach (var element in source)
        {
            if (EqualityComparer<T>.Default.Equals(element, item))
            {
                return index;
            }

            index++;
        }

        return -1;
    }
}
