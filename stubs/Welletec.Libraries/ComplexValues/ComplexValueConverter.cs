// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// Turns values into their JSON form for data transfer objects.
/// </summary>
public static class ComplexValueConverter
{
    /// <summary>
    /// Returns the JSON form: a string, number, boolean, Base64 text, identifier text or an array
    /// of identifiers; null for null and for an empty value (an empty set gives an empty array).
    /// </summary>
    public static JsonNode ToDto(ComplexValue value) => value?.ToJson();
}
