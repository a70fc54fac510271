// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// A set of identifiers, kept in the order they were added. Text form: identifiers joined by ";".
/// </summary>
public class IdentifiersSetValue : ComplexValue
{
    private List<Guid> _Items = [];

    /// <summary>
    /// Adds an identifier unless the set already holds it.
    /// </summary>
    public void Add(Guid id)
    {
        if (!_Items.Contains(id))
        {
            _Items.Add(id);
        }
    }

    public override bool IsEmpty => _Items.Count == 0;

    public override void Clear() => _Items.Clear();

    public override byte[] ToByteArray() => _Items.SelectMany(item => item.ToByteArray()).ToArray();

    public override string ToString() => string.Join(";", _Items);

    internal override void Load(byte[] data) =>
        _Items = data.Chunk(16).Select(item => new Guid(item)).ToList();

    internal override void Load(JsonNode node) =>
        _Items = node is null ? [] : node.AsArray().Select(item => Guid.Parse(item.GetValue<string>())).Distinct().ToList();

    internal override JsonNode ToJson() => new JsonArray(_Items.Select(item => (JsonNode)JsonValue.Create(item.ToString())).ToArray());

    internal override ComplexValue Copy() => new IdentifiersSetValue { _Items = [.. _Items] };
}
