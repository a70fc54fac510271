/*
 * Pairs a required link with its entries, which stay empty unless set.
 */
namespace Welletec.Vertical.Core;

public class AddGatheringResult
{
    public required ITechObjectsLink Link { get; set; }

    public IReadOnlyList<ITechObjectsLinkEntry> Entries { get; set; } = [];
}
