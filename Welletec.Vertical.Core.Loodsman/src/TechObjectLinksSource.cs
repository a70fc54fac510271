/*
 * Exposes the links of one owning tech object. Most queries pass straight to the repository's link
 * store, with the owner fixed as the first argument. GetByIds builds link objects itself: it reads
 * link details from the client in two modes, loads both ends in one batch, and resolves the
 * allowed type link from the model. Create checks that the model allows the type pair, uploads the
 * link, then reads back its order if needed. The explicit interface members at the end only
 * forward to the public methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectLinksSource : ITechObjectLinksSource
{
    /// <summary>
    /// Every query is scoped to this object, and Create always makes it the parent end of the new
    /// link.
    /// </summary>
    private readonly TechObject _Owner;

    private readonly TechDataRepository _Repository;

    public TechObjectLinksSource(TechObject owner)
    {
        _Owner = owner;

        // The repository is read from the owner once, and every call below goes through it.
        _Repository = owner.Repository;
    }

    public async Task<IReadOnlyList<ITechObjectsLink>> GetAllByDirection(
        TechObjectsTypesLinkDirection direction,
        CancellationToken cancellationToken
    )
    {
        return await _Repository.ObjectsLinks.GetObjectLinks(
            _Owner,
            direction,
            cancellationToken
        );
    }

    public async Task<IReadOnlyList<ITechObjectsLink>> Find(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        CancellationToken cancellationToken
    )
    {
        return await _Repository.ObjectsLinks.Find(
            _Owner,
            linkName,
            string.Empty,
            direction,
            cancellationToken
        );
    }

    public async Task<IReadOnlyList<ITechObjectsLink>> Find(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        string typeName,
        CancellationToken cancellationToken
    )
    {
        // The repository's Find takes the type name before the direction, the reverse of this
        // method's parameter order; the repository's Any below takes them the other way round, so
        // check the order when editing either call.
        return await _Repository.ObjectsLinks.Find(
            _Owner,
            linkName,
            typeName,
            direction,
            cancellationToken
        );
    }

    /// <summary>
    /// Получение всех связей между 2 объектами
    /// </summary>
    /// <param name="obj">Объект</param>
    public async Task<IReadOnlyList<ITechObjectsLink>> Find(
        ITechObject obj,
        CancellationToken cancellationToken
    )
    {
        // All is passed as the direction, so links between the owner and obj are returned
        // whichever of the two is the parent.
        return await _Repository.ObjectsLinks.GetObjectsLinks(
            _Owner,
            obj,
            TechObjectsTypesLinkDirection.All,
            cancellationToken
        );
    }

    public async Task<bool> Any(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        CancellationToken cancellationToken
    )
    {
        return await _Repository.ObjectsLinks.Any(_Owner, linkName, direction, cancellationToken);
    }

    public async Task<bool> Any(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        string typeName,
        CancellationToken cancellationToken
    )
    {
        return await _Repository.ObjectsLinks.Any(
            _Owner,
            linkName,
            direction,
            typeName,
            cancellationToken
        );
    }

    public async Task<TechObjectsLink> GetById(int id, CancellationToken cancellationToken)
    {
        // Reuses the batch path with a one-element array. The result is null when no link with
        // this id is built, or when the match is not a TechObjectsLink.
        return (
            await GetByIds(new[] { id }, cancellationToken)
        ).FirstOrDefault(item => item.Id == id) as TechObjectsLink;
    }

    public async Task<IReadOnlyList<ITechObjectsLink>> GetByIds(
        IEnumerable<int> ids,
        CancellationToken cancellationToken
    )
    {
        List<ITechObjectsLink> result = new();
        // An empty input returns an empty list before any client call. ids is enumerated here and
        // several times below, so a lazily produced sequence is evaluated again each time.
        if (!ids.Any())
        {
            return result;
        }

        // Mode 2 results supply each link's parent id, child id, link type name and order. Only
        // entries of that DTO type are kept.
        ICollection<object> data = await _Repository.LoodsmanClient.ObjectInfo.GetInfoAboutLinksByIdsAsync(
            ids,
            2,
            cancellationToken
        );
        var mode2Data = data.OfType<GetInfoAboutLinkMode2OutputDto>().ToList();
        // With no mode 2 entries nothing can be built, so the mode 1 call and the object load are
        // skipped.
        if (mode2Data.Count == 0)
        {
            return result;
        }

        // Mode 1 results are read only for MaxQuantity, which is used for quantity type links
        // further down.
        data = await _Repository.LoodsmanClient.ObjectInfo.GetInfoAboutLinksByIdsAsync(
            ids,
            1,
            cancellationToken
        );
        var mode1Data = data.OfType<GetInfoAboutLinkMode1OutputDto>().ToList();
        // Both end ids of every link are gathered, made distinct and loaded in one call, and
        // missing objects are dropped. For example, link 5 (parent 10, child 11) and link 6
        // (parent 10, child 12) load objects 10, 11 and 12 once each.
        var objects = (
            await _Repository.Objects.GetByIds(
                mode2Data.SelectMany(item => new int[] { item.ParentId, item.ChildId }).Distinct(),
                cancellationToken
            )
        )
            .Where(item => item != null)
            .ToDictionary(item => item.Id, item => item);
        // The loop walks the requested ids, so the output follows the input order. Ids with no
        // mode 2 entry are skipped, and a repeated id yields the same link twice.
        foreach (int id in ids)
        {
            var link2Dto = mode2Data.FirstOrDefault(item => item.LinkId == id);
            if (link2Dto != null)
            {
                // If either end was not loaded, the whole batch fails with an exception rather
                // than returning a partial list.
                if (
                    !objects.TryGetValue(link2Dto.ParentId, out var parent)
                    || !objects.TryGetValue(link2Dto.ChildId, out var child)
                )
                {
                    throw new TechDataRepositoryException(Resources.FailedToGetLink);
                }
                // The child is rebuilt as a new TechObject that carries the link id, while the
                // parent is the loaded object as is; Create builds its ends the same way.
                var childDto = child.ToDto();
                var childObject = new TechObject(childDto, id, _Repository);
                // The type link is looked up from the parent type to the child type in the Right
                // direction, and the first match is used.
                var linkType = _Repository.Model.LinksTypes.GetByName(link2Dto.LinkTypeName);
                var secondsType = _Repository.Model.ObjectsTypesLinks.Find(
                    parent.Type,
                    childObject.Type,
                    linkType,
                    TechObjectsTypesLinkDirection.Right
                );
                var secondLink = secondsType?.FirstOrDefault();
                if (secondLink == null)
                {
                    throw new TechDataRepositoryException(Resources.NotFoundTypeLink);
                }
                double? quantity = null;
                // A quantity is set only for quantity type links. It stays null when mode 1
                // returned nothing for this id.
                if (secondLink.IsQuantity)
                {
                    quantity = mode1Data?.FirstOrDefault(item => item.Id == id)?.MaxQuantity;
                }

                bool isExternal = false;
                result.Add(
                    new TechObjectsLink(
                        link2Dto.LinkId,
                        parent,
                        childObject,
                        secondLink,
                        isExternal,
                        quantity,
                        link2Dto.LinkOrder,
                        _Repository
                    )
                );
            }
        }
        return result;
    }

    public async Task<TechObjectsLink> Create(
        ITechObject object2,
        ITechLinkType linkType,
        CancellationToken cancellationToken
    )
    {
        // The owner is always the parent, and object2 the child.
        TechObject object1 = _Owner;
        var typesLink = _Repository.Model.ObjectsTypesLinks
            .Find(
                object1.Type,
                object2.Type,
                linkType,
                TechObjectsTypesLinkDirection.Right
            )
            .FirstOrDefault();
        // This throws before any server call, so nothing is created when the model does not allow
        // this type pair and link type.
        if (typesLink == null)
        {
            throw new TechDataRepositoryException(Resources.NotFoundTypeLink);
        }

        // Both ends are identified by type name, name and version. A quantity type link is created
        // with a minimum and maximum of 1, any other with 0. The call returns the new link id.
        int id = await _Repository.LoodsmanClient.EditObject.UpLinkAsync(
            new UpLinkInputDto()
            {
                ParentType = object1.Type.Name,
                ParentProduct = object1.Name,
                ParentVersion = object1.Version,
                ChildType = object2.Type.Name,
                ChildProduct = object2.Name,
                ChildVersion = object2.Version,
                LinkType = linkType.Name,
                MinQuantity = typesLink.IsQuantity ? 1 : 0,
                MaxQuantity = typesLink.IsQuantity ? 1 : 0
            },
            cancellationToken
        );
        bool isExternal = false;
        double? quantity = null;
        int? order = null;
        // The order is only known after creation, so for ordered type links it is read back with a
        // mode 1 query. It stays null if that query returns another DTO type.
        if (typesLink.IsOrdered)
        {
            order = (
                await _Repository.LoodsmanClient.ObjectInfo.GetInfoAboutLinkAsync(
                    id,
                    1,
                    cancellationToken
                ) as GetInfoAboutLinkMode1OutputDto
            )?.LinkOrder;
        }
        // Both ends are rebuilt from DTOs. The child carries the new link id and the parent
        // carries none, matching how GetByIds builds its links.
        return new TechObjectsLink(
            id,
            new TechObject(object1.ToDto(), null, _Repository),
            new TechObject(object2.ToDto(), id, _Repository),
            typesLink,
            isExternal,
            quantity,
            order,
            _Repository
        );
    }

    public async Task<IReadOnlyList<ITechObjectsLink>> GetAllRecursive(
        CancellationToken cancellationToken
    ) => await _Repository.ObjectsLinks.GetAllRecursive(_Owner, cancellationToken);

    /// <summary>
    /// These explicit interface members forward to the public methods, returning the concrete
    /// TechObjectsLink from GetById and Create as ITechObjectsLink.
    /// </summary>
    async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectLinksSource.GetAllByDirection(
        TechObjectsTypesLinkDirection direction,
        CancellationToken cancellationToken
    ) => await GetAllByDirection(direction, cancellationToken);

    async Task<ITechObjectsLink> ITechObjectLinksSource.GetById(
        int id,
        CancellationToken cancellationToken
    ) => await GetById(id, cancellationToken);

    async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectLinksSource.GetByIds(
        IEnumerable<int> ids,
        CancellationToken cancellationToken
    ) => await GetByIds(ids, cancellationToken);

    async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectLinksSource.Find(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        CancellationToken cancellationToken
    ) => await Find(linkName, direction, cancellationToken);

    async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectLinksSource.Find(
        ITechObject obj,
        CancellationToken cancellationToken
    ) => await Find(obj, cancellationToken);

    async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectLinksSource.Find(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        string typeName,
        CancellationToken cancellationToken
    ) => await Find(linkName, direction, typeName, cancellationToken);

    async Task<bool> ITechObjectLinksSource.Any(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        CancellationToken cancellationToken
    ) => await Any(linkName, direction, cancellationToken);

    async Task<bool> ITechObjectLinksSource.Any(
        string linkName,
        TechObjectsTypesLinkDirection direction,
        string typeName,
        CancellationToken cancellationToken
    ) => await Any(linkName, direction, typeName, cancellationToken);

    async Task<ITechObjectsLink> ITechObjectLinksSource.Create(
        ITechObject object2,
        ITechLinkType linkType,
        CancellationToken cancellationToken
    ) => await Create(object2, linkType, cancellationToken);

    async Task<IReadOnlyList<ITechObjectsLink>> ITechObjectLinksSource.GetAllRecursive(
        CancellationToken cancellationToken
    ) => await GetAllRecursive(cancellationToken);
}
