/*
 * Holds a link attribute, whether it was filled, and an error text that defaults to empty.
 */
namespace Welletec.Vertical.Core;

public class TechObjectLinkAttributeFillExternalDataResultDto
{
    public ITechObjectsLinkAttribute Attribute { get; set; }

    public bool WasFilled { get; set; }

    public string ErrorMessage { get; set; } = string.Empty;
}
