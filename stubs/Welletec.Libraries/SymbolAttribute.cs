// Stand-in for the maker's outside library attribute Welletec.SymbolAttribute.

namespace Welletec;

/// <summary>
/// Gives a member an icon character (from the product's icon font).
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class SymbolAttribute : Attribute
{
    public SymbolAttribute(char symbol)
    {
        Symbol = symbol;
    }

    public char Symbol { get; }
}
