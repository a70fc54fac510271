// Stand-in for the maker's outside library Welletec.ComplexValues (tagged text).

namespace Welletec.ComplexValues;

/// <summary>
/// An element of a <see cref="TaggedText"/>.
/// </summary>
public abstract class TaggedTextElement
{
}

/// <summary>
/// An element that carries text.
/// </summary>
public abstract class TaggedTextContentElement : TaggedTextElement
{
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// A piece of text with its formatting; a run with default formatting is plain text.
/// </summary>
public class TaggedTextRun : TaggedTextContentElement
{
    public string FontFamily { get; set; } = string.Empty;

    public double FontSize { get; set; }

    /// <summary>
    /// Gets or sets the colour as 0xRRGGBB; 0 is the default colour.
    /// </summary>
    public uint ForegroundColor { get; set; }

    public bool IsBold { get; set; }

    public bool IsItalic { get; set; }

    public bool IsSubscript { get; set; }

    public bool IsSuperscript { get; set; }

    public bool IsUnderline { get; set; }

    internal bool IsPlain =>
        string.IsNullOrEmpty(FontFamily) && FontSize == 0.0 && ForegroundColor == 0 &&
        !IsBold && !IsItalic && !IsSubscript && !IsSuperscript && !IsUnderline;
}

/// <summary>
/// A link; its text is the link target (a name or an address).
/// </summary>
public class TaggedTextLink : TaggedTextContentElement
{
}

/// <summary>
/// Shape of a <see cref="TaggedTextDecorator"/>.
/// </summary>
public enum TaggedTextDecoratorShape
{
    /// <summary>
    /// The text between the begin and end decorators is not broken across lines.
    /// </summary>
    UnbreakableSpace = 0,
}

/// <summary>
/// The begin or end mark of a decorated stretch of text.
/// </summary>
public class TaggedTextDecorator : TaggedTextElement
{
    public bool IsBegin { get; set; }

    public TaggedTextDecoratorShape Shape { get; set; }
}
