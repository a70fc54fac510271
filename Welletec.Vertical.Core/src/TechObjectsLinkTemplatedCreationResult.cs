/*
 * Holds a link and a list of variative links, which is null unless set.
 */
namespace Welletec.Vertical.Core;

public class TechObjectsLinkTemplatedCreationResult
{
    public ITechObjectsLink Link { get; set; }

    public List<ITechObjectsLink> VariativeLinks { get; set; }
}
