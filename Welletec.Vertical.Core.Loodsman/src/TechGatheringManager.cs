namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Менеджер гатчинга: привязка деталей, сборка и разборка в нешаблонированной технологии.
/// </summary>
internal class TechGatheringManager : ITechGatheringManager
{
    private readonly TechDataRepository _Repository;

    public TechGatheringManager(TechDataRepository repository)
    {
        _Repository = repository;
    }

    /// <summary>
    /// Without a target link the edited object is linked to the child of the source link, and the
    /// new link takes the given attribute values. The entries the source paths end with are
    /// borrowed into the link; disassembly borrows them with negative quantities.
    /// </summary>
    public async Task<AddGatheringResult> AddGathering(ITechObject obj, ITechObjectsLink targetLink, IReadOnlyList<int> targetGatheringPath, ITechObjectsLink sourceLink,
        IReadOnlyList<List<int>> sourceGatheringPaths, ITechLinkType linkType, GatheringActionType gatheringActionType, IReadOnlyList<ITechObjectsLinkAttribute> linkAttributes,
        CancellationToken cancellationToken)
    {
        var link = targetLink;
        if (link == null)
        {
            link = await obj.Links.Create(sourceLink.Object2, linkType, cancellationToken);
            if (linkAttributes?.Count > 0)
            {
                await link.CopyAttributesValues(linkAttributes.ToList(), cancellationToken);
            }

            var checkoutId = _Repository.Context.CheckoutId;
            _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(checkoutId == 0 ? null : checkoutId, ServerMessageType.LinkCreated, link.ToDto())));
        }

        var factor = gatheringActionType == GatheringActionType.Disassembly ? -1 : 1;
        return new AddGatheringResult
        {
            Link = link,
            Entries = await TechBatchOperations.BorrowEntries(_Repository, link, sourceLink, sourceGatheringPaths, factor, cancellationToken)
        };
    }
}
