// Stand-in for the maker's outside library Welletec.ComplexValues (attribute value types).

using System.Text.Json.Nodes;

namespace Welletec.ComplexValues;

/// <summary>
/// Base of all attribute values. Two values are equal when they are of the same class and have
/// the same byte form (<see cref="ToByteArray"/>).
/// </summary>
public abstract class ComplexValue
{
    /// <summary>
    /// Gets a value indicating whether the value holds nothing.
    /// </summary>
    public abstract bool IsEmpty { get; }

    /// <summary>
    /// Makes the value empty.
    /// </summary>
    public abstract void Clear();

    /// <summary>
    /// Returns the byte form of the value (empty for an empty value).
    /// </summary>
    public abstract byte[] ToByteArray();

    /// <summary>
    /// Returns the text form; the stand-in has a single text form, so the format is not used.
    /// </summary>
    public virtual string ToString(string format) => ToString();

    /// <summary>
    /// Replaces the value with the one held in <paramref name="data"/> (the byte form).
    /// </summary>
    internal abstract void Load(byte[] data);

    /// <summary>
    /// Replaces the value with the one held in a JSON node (null for an empty value).
    /// </summary>
    internal abstract void Load(JsonNode node);

    /// <summary>
    /// Returns the JSON form of the value (null for an empty value, an empty array for an empty set).
    /// </summary>
    internal abstract JsonNode ToJson();

    /// <summary>
    /// Returns an independent copy.
    /// </summary>
    internal virtual ComplexValue Copy() => (ComplexValue)MemberwiseClone();

    public override bool Equals(object obj) =>
        obj is ComplexValue other && other.GetType() == GetType() && other.ToByteArray().AsSpan().SequenceEqual(ToByteArray());

    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(GetType());
        hash.AddBytes(ToByteArray());
        return hash.ToHashCode();
    }
}
