/*
 * Holds an attribute, whether it was filled, and an error text that defaults to empty.
 */
namespace Welletec.Vertical.Core;

public class TechObjectAttributeFillExternalDataResultDto
{
    public ITechObjectAttribute Attribute { get; set; }

    public bool WasFilled { get; set; }

    public string ErrorMessage { get; set; } = string.Empty;
}
