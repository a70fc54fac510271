/*
 * Pairs a link with a filter string that defaults to empty.
 */
namespace Welletec.Vertical.Core;

public class TechObjectsFilterLink
{
    public ITechObjectsLink Link { get; set; }

    public string Filter { get; set; } = string.Empty;
}
