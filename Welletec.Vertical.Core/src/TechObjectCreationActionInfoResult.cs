/*
 * Pairs an integer IdVersion with an action; neither value is checked.
 */
namespace Welletec.Vertical.Core;

public class TechObjectCreationActionInfoResult
{
    public int IdVersion { get; set; }

    public ITechAction CreationAction { get; set; }
}
