/*
 * Holds an in-memory list of an object's direct links so that single links can be swapped without
 * touching the repository. The constructor waits synchronously for the source's direct links and
 * copies them. Every query after that filters this list, and the cancellation tokens are not used.
 * Replace is the only member that changes the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder
{
  internal class TechObjectLinksSourceFake : ITechObjectLinksSource
  {
    private readonly List<ITechObjectsLink> _Links;

    public TechObjectLinksSourceFake(ITechObjectLinksSource source)
    {
      // Only Direct links are captured; a query for another direction finds nothing unless a
      // replacement link carries that direction.
      _Links = source.GetAllByDirection(TechObjectsTypesLinkDirection.Direct, CancellationToken.None).GetAwaiter().GetResult().ToList();
    }

    public void Replace(ITechObjectsLink sourceLink, TechObjectsLinkFake newLink)
    {
      // The replacement takes the matched link's position, so list order is kept; an id that is
      // not in the list leaves the list unchanged.
      var item = _Links.FirstOrDefault(item => item.Id == sourceLink.Id);
      if (item is null)
        return;
      var index = _Links.IndexOf(item);
      _Links[index] = newLink;
    }

    public Task<IReadOnlyList<ITechObjectsLink>> GetAllByDirection(TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken = default)
    {
      return Task.FromResult<IReadOnlyList<ITechObjectsLink>>(_Links.Where(item => item.ObjectsTypesLink.Direction == direction).ToList());
    }

    public Task<ITechObjectsLink?> GetById(int id, CancellationToken cancellationToken = default)
    {
      return Task.FromResult(_Links.FirstOrDefault(item => item.Id == id));
    }

    public Task<IReadOnlyList<ITechObjectsLink>> GetByIds(IEnumerable<int> ids, CancellationToken cancellationToken = default)
    {
      // The ids go into a HashSet for fast lookup; duplicate ids collapse, and results follow list
      // order rather than the order of the ids.
      var listIds = ids.ToHashSet();
      return Task.FromResult<IReadOnlyList<ITechObjectsLink>>(_Links.Where(item => listIds.Contains(item.Id)).ToList());
    }

    public Task<IReadOnlyList<ITechObjectsLink>> Find(string linkName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken = default)
    {
      return Task.FromResult<IReadOnlyList<ITechObjectsLink>>(_Links.Where(item => item.ObjectsTypesLink.LinkType.Name == linkName && item.ObjectsTypesLink.Direction == direction).ToList());
    }

    public Task<IReadOnlyList<ITechObjectsLink>> Find(ITechObject obj, CancellationToken cancellationToken = default)
    {
      // A link matches when the given object is at either end.
      return Task.FromResult<IReadOnlyList<ITechObjectsLink>>(_Links.Where(item => item.Object1.Id == obj.Id || item.Object2.Id == obj.Id).ToList());
    }

    public Task<IReadOnlyList<ITechObjectsLink>> Find(string linkName, TechObjectsTypesLinkDirection direction, string typeName, CancellationToken cancellationToken = default)
    {
      // The type name may match the object at either end, not only the second one.
      return Task.FromResult<IReadOnlyList<ITechObjectsLink>>(_Links.Where(item => item.ObjectsTypesLink.LinkType.Name == linkName && item.ObjectsTypesLink.Direction == direction && (item.Object2.Type.Name == typeName || item.Object1.Type.Name == typeName)).ToList());
    }

    public async Task<bool> Any(string linkName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken = default)
    {
      // Both Any overloads reuse Find and report whether it returned at least one link.
      return (await Find(linkName, direction, cancellationToken)).Any();
    }

    public async Task<bool> Any(string linkName, TechObjectsTypesLinkDirection direction, string typeName, CancellationToken cancellationToken)
    {
      return (await Find(linkName, direction, typeName, cancellationToken)).Any();
    }

    public Task<ITechObjectsLink> Create(ITechObject object2, ITechLinkType linkType, CancellationToken cancellationToken = default)
    {
      throw new System.NotImplementedException();
    }

    public Task<IReadOnlyList<ITechObjectsLink>> GetAllRecursive(CancellationToken cancellationToken = default)
    {
      // Returns the stored list itself and does no recursion, so the result reflects later Replace
      // calls.
      return Task.FromResult<IReadOnlyList<ITechObjectsLink>>(_Links);
    }
  }
}
