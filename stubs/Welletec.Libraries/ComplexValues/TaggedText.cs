// Stand-in for the maker's outside library Welletec.ComplexValues (tagged text).

using System.Globalization;
using System.Text;

namespace Welletec.ComplexValues;

/// <summary>
/// Text made of runs, links and decorators. The stand-in's text form:
/// <list type="bullet">
/// <item>plain text as it is, with each "&lt;" written twice;</item>
/// <item><c>&lt;run bold italic underline sub sup font="Arial" size="12" color="FF0000"&gt;text&lt;/run&gt;</c>
/// – a formatted run, only the set attributes written, a quote in a value written twice;</item>
/// <item><c>&lt;link&gt;target&lt;/link&gt;</c> – a link;</item>
/// <item><c>&lt;UnbreakableSpace&gt;</c> / <c>&lt;/UnbreakableSpace&gt;</c> – a decorator begin / end (the shape name).</item>
/// </list>
/// A "&lt;" that starts no known tag is read as text.
/// </summary>
public class TaggedText
{
    public List<TaggedTextElement> Elements { get; } = [];

    /// <summary>
    /// Reads the text form; null reads as empty text. Adjacent plain text becomes one run.
    /// </summary>
    public static TaggedText Parse(string text)
    {
        var result = new TaggedText();
        var plain = new StringBuilder();
        text ??= string.Empty;
        var position = 0;
        while (position < text.Length)
        {
            if (text[position] != '<')
            {
                plain.Append(text[position++]);
                continue;
            }

            if (position + 1 < text.Length && text[position + 1] == '<')
            {
                plain.Append('<');
                position += 2;
                continue;
            }

            var element = ReadTag(text, ref position);
            if (element == null)
            {
                plain.Append(text[position++]);
                continue;
            }

            AddPlain(result, plain);
            result.Elements.Add(element);
        }

        AddPlain(result, plain);
        return result;
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        foreach (var element in Elements)
        {
            switch (element)
            {
                case TaggedTextRun run when run.IsPlain:
                    builder.Append(Escape(run.Text));
                    break;
                case TaggedTextRun run:
                    builder.Append("<run").Append(FormatAttributes(run)).Append('>')
                        .Append(Escape(run.Text)).Append("</run>");
                    break;
                case TaggedTextLink link:
                    builder.Append("<link>").Append(Escape(link.Text)).Append("</link>");
                    break;
                case TaggedTextDecorator decorator:
                    builder.Append(decorator.IsBegin ? "<" : "</").Append(decorator.Shape).Append('>');
                    break;
            }
        }

        return builder.ToString();
    }

    private static string Escape(string text) => (text ?? string.Empty).Replace("<", "<<");

    private static void AddPlain(TaggedText result, StringBuilder plain)
    {
        if (plain.Length > 0)
        {
            result.Elements.Add(new TaggedTextRun { Text = plain.ToString() });
            plain.Clear();
        }
    }

    /// <summary>
    /// Reads the tag at <paramref name="position"/> (a "&lt;") with its content; moves past it.
    /// Returns null and keeps the position when no known, well-formed tag starts there.
    /// </summary>
    private static TaggedTextElement ReadTag(string text, ref int position)
    {
        var end = FindTagEnd(text, position + 1);
        if (end < 0)
        {
            return null;
        }

        var body = text[(position + 1)..end];
        var name = body.Split(' ')[0];
        TaggedTextContentElement element;
        if (name == "link" && body == name)
        {
            element = new TaggedTextLink();
        }
        else if (name == "run")
        {
            var run = new TaggedTextRun();
            if (!ReadAttributes(body[name.Length..], run))
            {
                return null;
            }

            element = run;
        }
        else
        {
            var isBegin = !body.StartsWith('/');
            var shapeName = isBegin ? body : body[1..];
            if (!Enum.GetNames<TaggedTextDecoratorShape>().Contains(shapeName))
            {
                return null;
            }

            position = end + 1;
            return new TaggedTextDecorator { IsBegin = isBegin, Shape = Enum.Parse<TaggedTextDecoratorShape>(shapeName) };
        }

        var content = ReadContent(text, end + 1, $"</{name}>", out var after);
        if (content == null)
        {
            return null;
        }

        element.Text = content;
        position = after;
        return element;
    }

    /// <summary>
    /// Returns the index of the "&gt;" that closes a tag, skipping quoted values; -1 if none.
    /// </summary>
    private static int FindTagEnd(string text, int start)
    {
        var quoted = false;
        for (var index = start; index < text.Length; index++)
        {
            if (text[index] == '"')
            {
                quoted = !quoted;
            }
            else if (text[index] == '>' && !quoted)
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// Reads text up to the closing tag; null if the closing tag is missing.
    /// </summary>
    private static string ReadContent(string text, int start, string closingTag, out int after)
    {
        var builder = new StringBuilder();
        var index = start;
        while (index < text.Length)
        {
            if (string.CompareOrdinal(text, index, closingTag, 0, closingTag.Length) == 0)
            {
                after = index + closingTag.Length;
                return builder.ToString();
            }

            var isEscaped = text[index] == '<' && index + 1 < text.Length && text[index + 1] == '<';
            builder.Append(text[index]);
            index += isEscaped ? 2 : 1;
        }

        after = start;
        return null;
    }

    private static string FormatAttributes(TaggedTextRun run)
    {
        var builder = new StringBuilder();
        if (run.IsBold) builder.Append(" bold");
        if (run.IsItalic) builder.Append(" italic");
        if (run.IsUnderline) builder.Append(" underline");
        if (run.IsSubscript) builder.Append(" sub");
        if (run.IsSuperscript) builder.Append(" sup");
        if (!string.IsNullOrEmpty(run.FontFamily)) builder.Append(" font=\"").Append(run.FontFamily.Replace("\"", "\"\"")).Append('"');
        if (run.FontSize != 0.0) builder.Append(" size=\"").Append(run.FontSize.ToString(CultureInfo.InvariantCulture)).Append('"');
        if (run.ForegroundColor != 0) builder.Append(" color=\"").Append(run.ForegroundColor.ToString("X6")).Append('"');
        return builder.ToString();
    }

    /// <summary>
    /// Reads the attributes of a run tag into <paramref name="run"/>; false if one is unknown or
    /// malformed.
    /// </summary>
    private static bool ReadAttributes(string text, TaggedTextRun run)
    {
        var index = 0;
        while (index < text.Length)
        {
            if (text[index] == ' ')
            {
                index++;
                continue;
            }

            var start = index;
            while (index < text.Length && char.IsAsciiLetterLower(text[index]))
            {
                index++;
            }

            var name = text[start..index];
            string value = null;
            if (index < text.Length && text[index] == '=')
            {
                if (index + 1 >= text.Length || text[index + 1] != '"')
                {
                    return false;
                }

                var builder = new StringBuilder();
                index += 2;
                while (true)
                {
                    if (index >= text.Length)
                    {
                        return false;
                    }

                    if (text[index] == '"')
                    {
                        if (index + 1 < text.Length && text[index + 1] == '"')
                        {
                            builder.Append('"');
                            index += 2;
                            continue;
                        }

                        index++;
                        break;
                    }

                    builder.Append(text[index++]);
                }

                value = builder.ToString();
            }

            switch (name)
            {
                case "bold" when value == null:
                    run.IsBold = true;
                    break;
                case "italic" when value == null:
                    run.IsItalic = true;
                    break;
                case "underline" when value == null:
                    run.IsUnderline = true;
                    break;
                case "sub" when value == null:
                    run.IsSubscript = true;
                    break;
                case "sup" when value == null:
                    run.IsSuperscript = true;
                    break;
                case "font" when value != null:
                    run.FontFamily = value;
                    break;
                case "size" when double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var size):
                    run.FontSize = size;
                    break;
                case "color" when uint.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var color):
                    run.ForegroundColor = color;
                    break;
                default:
                    return false;
            }
        }

        return true;
    }
}
