/*
 * Holds an object, a link, and description strings that start empty.
 */
namespace Welletec.Vertical.Core;

public class TechObjectCopyResult
{
    public ITechObject Object { get; set; }

    public ITechObjectsLink Link { get; set; }

    public List<string> Descriptions { get; set; } = [];
}
