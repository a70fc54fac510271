/*
 * Holds one renumbering result: a link id with an attribute name and value, defaulting to empty
 * text and a new StringValue.
 */
using Welletec.ComplexValues;
using Welletec.Vertical.Core.DataModels;
#pragma warning disable IDE0130
namespace Welletec.Vertical.Core;

public class TechObjectsLinksRenumerateResult
{
    public int LinkId { get; set; }
    public string AttributeName { get; set; } = string.Empty;
    public ComplexValue AttributeValue { get; set; } = new StringValue();
}
