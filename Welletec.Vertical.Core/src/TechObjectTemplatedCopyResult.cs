/*
 * Holds an object, its link, variative links (null unless set), and descriptions that start empty.
 */
namespace Welletec.Vertical.Core;

public class TechObjectTemplatedCopyResult
{
    public ITechObject Object { get; set; }

    public ITechObjectsLink Link { get; set; }

    public List<ITechObjectsLink> VariativeLinks { get; set; }

    public List<string> Descriptions { get; set; } = [];
}
