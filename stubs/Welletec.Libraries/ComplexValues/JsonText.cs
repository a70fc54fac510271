// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// Reads JSON nodes given to the values: a JSON string gives its text, any other node its JSON
/// text, null gives null.
/// </summary>
internal static class JsonText
{
    public static string Read(JsonNode node) => node switch
    {
        null => null,
        JsonValue value when value.GetValueKind() == JsonValueKind.String => value.GetValue<string>(),
        _ => node.ToJsonString(),
    };

    /// <summary>
    /// Reads a number given as a JSON number or as a string in invariant form.
    /// </summary>
    public static T ReadNumber<T>(JsonNode node) where T : IParsable<T> =>
        node.GetValueKind() == JsonValueKind.String
            ? T.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture)
            : node.GetValue<T>();
}
