/*
 * Holds two objects and a list of links; only TargetObject must be set at initialization.
 */
namespace Welletec.Vertical.Core;

public class TechObjectCreateVersionResult
{
    public ITechObject InitialObject { get; set; }

    public required ITechObject TargetObject { get; set; }

    public IReadOnlyList<ITechObjectsLink> Links { get; set; }
}
