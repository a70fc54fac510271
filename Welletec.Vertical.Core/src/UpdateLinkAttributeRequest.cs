/*
 * Request to set a link attribute to a new complex value. Both the attribute and the value are
 * required, and Location is optional.
 */
using Welletec.ComplexValues;

namespace Welletec.Vertical.Core;

public class UpdateLinkAttributeRequest
{
    public required ITechObjectsLinkAttribute Attribute { get; set; }

    public required ComplexValue NewValue { get; set; }

    public string? Location { get; set; }
}
