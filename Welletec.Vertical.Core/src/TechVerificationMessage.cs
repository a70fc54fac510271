/*
 * Immutable message with a type, a text and a description; the two-argument constructor sets the
 * description to empty.
 */
namespace Welletec.Vertical.Core;

public class TechVerificationMessage(TechVerificationMessageType type, string text, string description)
{
    public TechVerificationMessage(TechVerificationMessageType type, string text) : this(type, text, string.Empty)
    {
    }

    public TechVerificationMessageType Type { get; } = type;

    public string Text { get; } = text;

    public string Description { get; } = description;
}
