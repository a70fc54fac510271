/*
 * Answers link queries about technical objects by calling the repository's client and turning the
 * returned rows into TechObject and TechObjectsLink instances resolved against the repository
 * model. A requested TechObjectsTypesLinkDirection is turned into one or two boolean client flags
 * by ConvertDirectionToList. The negated flag becomes the isDirectLink argument of
 * CreateLinkDescription, which looks up the object-type link in the model and drops any link the
 * model has no pairing for. Path methods instead read a full structure tree and walk it upward by
 * parent version id. Per-direction and per-row work often runs concurrently via Task.WhenAll and
 * Task.Run, all sharing the same Repository, client and model.
 */
#nullable enable

using Welletec.Vertical.Loodsman;
using Resources = Welletec.Vertical.Core.Loodsman.Resources;

namespace Welletec.Vertical.Core.Loodsman
{
    internal class TechObjectsStaticLinksSource(TechDataRepository repository) : TechObjectsLinksSourceBase(repository)
    {
        public override async Task<IReadOnlyList<ITechObjectsLink>> GetObjectLinks(ITechObject techObject, TechObjectsTypesLinkDirection direction,
            CancellationToken cancellationToken)
        {
            var loodsmanClient = Repository.LoodsmanClient;
            var model = Repository.Model;
            // One client query runs per direction flag, and the two run concurrently. Task.WhenAll
            // keeps the order of ConvertDirectionToList, so for Unknown the links found with flag
            // false come before those found with flag true.
            var links = await Task.WhenAll(
                ConvertDirectionToList(direction).Select(async loodsmanDirection =>
                {
                    var links = new List<ITechObjectsLink>();
                    var linkedObjects = await loodsmanClient.ObjectInfo.GetLObjsAsync(techObject.Id, loodsmanDirection, cancellationToken);
                    if (!linkedObjects.Any())
                        return links;
                    // The queried object is rebuilt from its DTO with a null link id, so it serves
                    // only as one end of each link description.
                    var obj1 = new TechObject(techObject.ToDto(), null, Repository);
                    var ids = string.Join(',', linkedObjects.Select(item => item.VersionId));
                    // One batched property request covers every linked object. ToDictionary throws
                    // if the reply repeats a version id, and a linked object absent from the reply
                    // is skipped below.
                    var infos =await Repository.LoodsmanClient.ObjectInfo.GetPropObjectsAsync(ids, 0, cancellationToken);
                    var objectByVersionIds = infos.ToDictionary(o => o.IdVersion, o => o);
                    foreach (var link in linkedObjects)
                    {
                        if (!objectByVersionIds.TryGetValue(link.VersionId, out var objInfo)) continue;
                        var obj2 = new TechObject(ConvertDto(objInfo), link.LinkId, Repository);
                        var linkType = model.LinksTypes.GetByExternalId(link.LinkTypeId);
                        if (linkType != null)
                        {
                            // The client flag is negated. Flag false (ManyToOne) gives
                            // isDirectLink true, which makes the queried object the first end of
                            // the link.
                            var linkDescription = CreateLinkDescription(obj1, obj2, link.LinkId, linkType, !loodsmanDirection, link.MaxQuantity, link.LinkOrder);
                            if (linkDescription != null)
                                links.Add(linkDescription);
                        }
                    }
                    return links;
                }));
            // Flattens the per-direction lists into one read-only list, keeping direction order.
            return links.SelectMany(x => x).ToList().AsReadOnly();
        }

        public override async Task<IReadOnlyList<ITechObjectsLink>> GetObjectsLinks(ITechObject object1, ITechObject object2,
            TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
        {
            var loodsmanClient = Repository.LoodsmanClient;
            var result = new List<ITechObjectsLink>();
            var links = await loodsmanClient.ObjectInfo.GetLinksAsync(object1.Id, object2.Id, cancellationToken);
            foreach (var l in links)
            {
                // WhoParent equal to 1 is read as ManyToOne, and every other value as OneToMany.
                var d = l.WhoParent == 1 ? TechObjectsTypesLinkDirection.ManyToOne : TechObjectsTypesLinkDirection.OneToMany;
                // Unknown keeps both directions. Any other requested value keeps only rows whose
                // derived direction matches.
                if (direction != TechObjectsTypesLinkDirection.Unknown && d != direction)
                    continue;
                if (string.IsNullOrEmpty(l.LinkTypeName))
                    continue;
                // Links whose object-type link cannot be resolved are skipped.
                var otl = Repository.Model.ObjectsTypesLinks.Find(object1.Type, object2.Type, Repository.Model.LinksTypes.GetByName(l.LinkTypeName), d)?.FirstOrDefault();
                if (otl == null)
                    continue;
                // The link is always built with object1 first and object2 second, whatever
                // direction was derived for it.
                var tmp = new TechObjectsLink(l.LinkId, object1, object2, otl, false, null, l.LinkOrder, Repository);
                result.Add(tmp);
            }
            return result;
        }

        public override async Task<IReadOnlyList<ITechObjectsLink>> Find(List<ITechObject> objects, IEnumerable<string> linkNames, TechObjectsTypesLinkDirection direction,
            CancellationToken cancellationToken)
        {
            if (objects == null)
                throw new ArgumentNullException(nameof(objects));
            var links = new List<ITechObjectsLink>();
            // This is a deferred query, so it is evaluated again each time linkTypes is
            // enumerated, including inside the tasks below. A null linkNames throws at that point,
            // not here.
            var linkTypes = Repository.Model.LinksTypes.Where(item => linkNames.Contains(item.Name));
            if (!linkTypes.Any())
                return links;
            var loodsmanDirectionList = ConvertDirectionToList(direction);
            var ids = string.Join(",", objects.Select(item => item.Id));
            var linkIdsString = string.Join(",", linkTypes.Select(item => item.ExternalId.ToString()));
            var tasks = new List<Task<TechObjectsLink?>>();
            foreach (var directionInverse in loodsmanDirectionList)
            {
                // Unlike GetObjectLinks, the per-direction client calls here are awaited one after
                // another. Only the row conversion that follows runs in parallel.
                var tmp = await Repository.LoodsmanClient.ObjectInfo.GetLinkedObjectsForObjectsAsync(ids, linkIdsString, directionInverse, cancellationToken);
                if (tmp != null)
                {
                    foreach (var link in tmp)
                    {
                        tasks.Add(
                            Task.Run(() =>
                                    {
                                        // The type is first looked up among the requested link
                                        // types and then in the whole model, so a row whose link
                                        // type name is not among the requested names can still
                                        // produce a link.
                                        var linkType = linkTypes.FirstOrDefault(item => item.Name == link.LinkTypeName)
                                                       ?? Repository.Model.LinksTypes.FirstOrDefault(item => item.Name == link.LinkTypeName);
                                        if (linkType == null)
                                            return null;

                                        // First throws InvalidOperationException if no input
                                        // object has the row's parent id, and that exception
                                        // surfaces from the Task.WhenAll below.
                                        var parentObject = objects.First(item => item.Id == link.IdParent);
                                        var childObject = ConvertDto(link);
                                        return CreateLinkDescription(parentObject, childObject, link.IdLink, linkType, !directionInverse, link.MaxQuantity, link.LinkOrder);
                                    })
                                );
                    }
                }
            }
            await Task.WhenAll(tasks);
            // The result follows task creation order, meaning direction order and then row order,
            // with rows that gave no link dropped.
            return tasks.Where(task => task.Result != null).Select(task => task.Result!).ToList();
        }

        public override async Task<IReadOnlyList<ITechObjectsLink>> Find(ITechObject techObject, string linkName, string? linkedObjectsTypeNameFilter, TechObjectsTypesLinkDirection direction,
            CancellationToken cancellationToken)
        {
            if (techObject == null)
                throw new ArgumentNullException(nameof(techObject));

            // ManyToOne runs only the isDirectLink true search, and OneToMany runs only the false
            // one. Unknown, or any other value, runs both, false first.
            var getLinksTasks = new List<Task<IReadOnlyList<ITechObjectsLink>>>();
            if (direction != TechObjectsTypesLinkDirection.ManyToOne)
                getLinksTasks.Add(Task.Run(async () => await Find(techObject, linkName, linkedObjectsTypeNameFilter, false, cancellationToken)));
            if (direction != TechObjectsTypesLinkDirection.OneToMany || !getLinksTasks.Any())
                getLinksTasks.Add(Task.Run(async () => await Find(techObject, linkName, linkedObjectsTypeNameFilter, true, cancellationToken)));
            await Task.WhenAll(getLinksTasks);
            return getLinksTasks.SelectMany(task => task.Result).ToList();
        }

        public override async Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction,
            CancellationToken cancellationToken)
        {
            if (techObject == null)
                throw new ArgumentNullException(nameof(techObject));
            var loodsmanClient = Repository.LoodsmanClient;
            // Each direction flag queries the linked objects by link name concurrently. Rows with
            // a LinkId of zero or less do not count as links.
            var tasks = ConvertDirectionToList(direction)
                .Select(async loodsmanDirection =>
                {
                    var linkedObjects = await loodsmanClient.ObjectInfo.GetLinkedObjects2Async(techObject.Id, linkName, loodsmanDirection, false, false, cancellationToken);
                    return linkedObjects.Any(item => item.LinkId > 0);
                });
            var results = await Task.WhenAll(tasks);
            // This is false when no flag was produced, which happens for a direction value other
            // than the three handled by ConvertDirectionToList.
            return results.Contains(true);
        }

        public override async Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction, string? typeName,
            CancellationToken cancellationToken)
        {
            var loodsmanClient = Repository.LoodsmanClient;
            var tasks = ConvertDirectionToList(direction)
                .Select(async loodsmanDirection =>
                {
                    var linkedObjects = await loodsmanClient.ObjectInfo.GetLinkedObjects2Async(techObject.Id, linkName, loodsmanDirection, false, false, cancellationToken);
                    // Only rows with a positive LinkId count here. Their external type ids are
                    // mapped to model types, and ids the model cannot resolve are dropped.
                    var linkedTypesIds = linkedObjects.Where(item => item.LinkId > 0).Select(item => item.TypeId).ToList();
                    var linkedTypes = linkedTypesIds.Select(id => Repository.Model.ObjectsTypes.GetByExternalId(id)).Where(type => type != null).ToList();
                    // IsInstanceOf is given the model type id of each linked object.
                    return linkedTypes.Any(type => IsInstanceOf(type!.Id, typeName));
                });
            var results = await Task.WhenAll(tasks);
            // This is true as soon as any direction found a linked object of a matching type.
            // Unlike the overload above, techObject is not checked for null here.
            return results.Any(hasMatchingLinks => hasMatchingLinks);
        }

        public override async Task<IReadOnlyList<TechObjectFindPathResult>> FindObjectsPath(int objectId1, int objectId2, CancellationToken cancellationToken)
        {
            // The target object goes in IdVersion and the starting object, as a string, in
            // Context. A null reply gives an empty list.
            var dto = new FindPathInputDto()
            {
                IdVersion = objectId2,
                Context = objectId1.ToString(),
            };

            var path = await Repository.LoodsmanClient.ObjectInfo.FindPathAsync(dto, cancellationToken);
            if (path == null)
                return new List<TechObjectFindPathResult>();
            return path.Select(item => ConvertDto(item)).ToList();
        }

        public override async Task<IReadOnlyList<ITechObjectsLink>> GetAllRecursive(ITechObject techObject, CancellationToken cancellationToken)
        {
            var childrenLinks = new List<ITechObjectsLink>();
            // This is set only when this call opened its own temporary checkout. It decides both
            // the connect step and the cancellation in the finally block.
            string? checkoutId = null;
            IReadOnlyCollection<GetFullTreeOutputDto>? tree = null;

            try
            {
                // Получение структуры
                if (Repository.Context.CheckoutId == 0) // Если контекст не с checkout'ом
                {
                    // создаем временный checkout под задачу
                    var tmpCheckoutId = await Repository.LoodsmanClient.CheckOut.CheckOutAsync(string.Empty, string.Empty, string.Empty, null, cancellationToken);
                    // An empty or null id from the checkout call means no temporary checkout
                    // exists, so nothing is connected or cancelled.
                    if (!string.IsNullOrEmpty(tmpCheckoutId))
                        checkoutId = tmpCheckoutId;
                }

                // Подключение к checkout'у
                if (!string.IsNullOrEmpty(checkoutId))
                    await Repository.LoodsmanClient.CheckOut.ConnectToCheckOutAsync(checkoutId, string.Empty, cancellationToken);

                tree = await Repository.LoodsmanClient.ObjectInfo.GetFullTreeAsync(techObject.Id.ToString(), 0, cancellationToken); // 0 - вывод структуры со всеми состояниями объектов
            }
            finally
            {
                // Завершение checkout'а
                if (!string.IsNullOrEmpty(checkoutId))
                {
                    // The temporary checkout is cancelled even when reading the tree throws. A
                    // checkout that already belonged to the context is left alone.
                    var inputDto1 = new CheckOutInDbInputDto
                    {
                        CheckOutName = checkoutId,
                        DbName = string.Empty,
                    };
                    await Repository.LoodsmanClient.CheckOut.CancelCheckOut2Async(inputDto1, cancellationToken);
                }
            }

            // Вывод дочерних связей
            if (tree == null || !tree.Any(item => item.IdParent == techObject.Id))
                return childrenLinks;
            // A row with the object as direct parent only has to exist. After that the link ids of
            // every tree row are loaded, so descendants at all depths are included, not just
            // direct children.
            var childrenLinks2 = await Repository.ObjectsLinks.GetByIds(tree.Select(item => item.IdLink), cancellationToken);
            if (childrenLinks2 != null)
                childrenLinks = childrenLinks2.ToList();
            return childrenLinks;
        }

        public override async Task<IReadOnlyList<ITechObjectsLink>> FindLinksPath(int rootObjectId, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            // The tree is rooted at rootObjectId and limited to link types that have a ManyToOne
            // object-type link in the model. It is an exact structure only when the context's rule
            // id is zero or negative.
            var tree = await Repository.LoodsmanClient.Effectivity.GetDynamicFullTreeAsync(
                new GetDynamicFullTreeInputDto
                {
                    FinalProductId = Repository.Context.DynamicModeSettings.FinalProductId,
                    IncludeRootRow = true,
                    IsExactStructure = Repository.Context.DynamicModeSettings.RuleId <= 0,
                    LinkTypeNames = Repository.Model.ObjectsTypesLinks.Where(item => item.Direction == TechObjectsTypesLinkDirection.ManyToOne)
                        .Select(item => item.LinkType.Name).Distinct().ToList(),
                    ObjectConfigurationOutputMode = ObjectConfigurationOutputMode.OwnChildrenObjects,
                    OnlyPassedVersions = false,
                    RuleId = Repository.Context.DynamicModeSettings.RuleId,
                    VersionId = rootObjectId,
                });
            if (tree == null || !tree.Any())
                return new List<ITechObjectsLink>();

            var linksIds = new List<int>();
            var nodeLinkId = link.Id;
            // Walks upward from the given link. Each step prepends the current link id and then
            // looks, among rows passed by exactly one version, for the last row whose
            // PassedVersionIds parses to the current row's ParentVersionId. That row's link
            // becomes the next step. The walk stops when no such row or no row for the link id
            // exists. For example, link 30 with parent version 7, a row "7" with link 20 and
            // parent 3, and a row "3" with link 10 and no further parent row give [10, 20, 30].
            while (nodeLinkId != 0)
            {
                // Each lookup takes the last row with the link id across the whole tree, not only
                // single-version rows.
                var node = tree.LastOrDefault(item => item.LinkId == nodeLinkId);
                nodeLinkId = 0;
                if (node != null)
                {
                    linksIds.Insert(0, node.LinkId);
                    nodeLinkId = tree.Where(e => e.PassedVersionsCount == 1)
                                             .LastOrDefault(item => int.TryParse(item.PassedVersionIds, out var id) && id == node.ParentVersionId)?
                                             .LinkId ?? 0;
                }
            }

            var result = new List<ITechObjectsLink>();
            // If the starting link is not in the tree, linksIds is empty and so is the result.
            var links = await Repository.ObjectsLinks.GetByIds(linksIds.Distinct(), cancellationToken);
            if (links == null)
                return result;
            var linksByIds = links.ToDictionary(item => item.Id, item => item);
            foreach (var linkId in linksIds)
            {
                // Every id found on the walk must be loaded. A missing link aborts with
                // InvalidOperationException instead of returning a partial path.
                if (linksByIds.TryGetValue(linkId, out var desc))
                    result.Add(desc);
                else
                    throw new InvalidOperationException(Resources.NotFoundLinkBetweenObjectAndParentObject);
            }
            // The result is ordered again by each id's first position in linksIds, from the top of
            // the walk down to the starting link.
            return result.OrderBy(item => linksIds.IndexOf(item.Id)).ToList();
        }

        public override async Task<IReadOnlyList<IReadOnlyList<ITechObjectsLink>>> FindAllLinksPaths(int objectId1, int objectId2, CancellationToken cancellationToken)
        {
            var result = new List<IReadOnlyList<ITechObjectsLink>>();
            var tree = await Repository.LoodsmanClient.Effectivity.GetDynamicFullTreeAsync(
                new GetDynamicFullTreeInputDto
                {
                    FinalProductId = Repository.Context.DynamicModeSettings.FinalProductId,
                    IncludeRootRow = true,
                    IsExactStructure = Repository.Context.DynamicModeSettings.RuleId <= 0,
                    LinkTypeNames = Repository.Model.ObjectsTypesLinks.Where(item => item.Direction == TechObjectsTypesLinkDirection.ManyToOne)
                        .Select(item => item.LinkType.Name).Distinct().ToList(),
                    ObjectConfigurationOutputMode = ObjectConfigurationOutputMode.OwnChildrenObjects,
                    OnlyPassedVersions = false,
                    RuleId = Repository.Context.DynamicModeSettings.RuleId,
                    VersionId = objectId1,
                });

            // Ключ - VersionId родительского объекта, значение - список всех дочерних объектов с этим ключом
            var treeForFindPath = tree
                .Where(node => node.PassedVersionsCount == 1)
                .GroupBy(node =>
                {
                    var id = -1;
                    int.TryParse(node.PassedVersionIds, out id);
                    return id;
                })
                .ToDictionary(group => group.Key, group => group.ToList());

            var paths = new List<List<GetDynamicFullTreeOutputDto>>();
            // Each occurrence of objectId2 in the tree starts its own candidate path. If there is
            // none, the result is empty.
            if (!treeForFindPath.TryGetValue(objectId2, out var firstFindNode)) return result;
            foreach (var node in firstFindNode)
            {
                paths.Add([node]);
            }
            // paths.Count is read on every pass, so paths forked inside the loop are extended in
            // later iterations too.
            for (int pathIndex = 0; pathIndex < paths.Count; pathIndex++)
            {
                var path = paths[pathIndex];
                var node = path.FirstOrDefault();

                // Each path grows toward the root by prepending a row for the current top row's
                // parent version. It stops at parent version 0, at objectId1, or where the parent
                // has no single-version row.
                while (node != null && node.ParentVersionId != 0 && node.ParentVersionId != objectId1)
                {
                    // A parent version absent from the filtered tree is a dead end.
                    if (!treeForFindPath.TryGetValue(node.ParentVersionId, out var parentForFindNode)
                        || parentForFindNode == null || !parentForFindNode.Any()) break;
                    // Every parent occurrence after the first forks a copy of the path as it is so
                    // far, topped with that alternative row. The current path then continues with
                    // the first occurrence.
                    for (int parentLinkForFindIndex = 1; parentLinkForFindIndex < parentForFindNode.Count; ++parentLinkForFindIndex)
                    {
                        var opArr = new GetDynamicFullTreeOutputDto[path.Count];
                        path.CopyTo(opArr, 0);
                        var opPath = new List<GetDynamicFullTreeOutputDto>();
                        opPath.AddRange(opArr);
                        opPath.Insert(0, parentForFindNode[parentLinkForFindIndex]);
                        paths.Add(opPath);
                    }
                    path.Insert(0, parentForFindNode[0]);
                    node = path.FirstOrDefault();
                }
            }
            // Only paths whose top row hangs directly under objectId1 are kept. For example,
            // objectId2 9 under rows A (parent 5) and B (parent objectId1) gives [A] and [B]. A
            // has parent 5, found as row C under objectId1, so it becomes [C, A], and both paths
            // are kept.
            for (int i = paths.Count - 1; i >= 0; i--)
            {
                if (paths[i].FirstOrDefault()?.ParentVersionId != objectId1)
                    paths.RemoveAt(i);
            }
            if (!paths.Any()) return result;
            var linksIds = new List<int>();
            foreach (var path in paths)
            {
                linksIds.AddRange(path.Select(node => node.LinkId));
            }

            var links = await Repository.ObjectsLinks.GetByIds(linksIds.Distinct(), cancellationToken);
            if (links == null)
                return result;

            var linksByIds = links.ToDictionary(item => item.Id, item => item);
            foreach (var path in paths)
            {
                var pathLinks = new List<ITechObjectsLink>();
                foreach (var node in path)
                {
                    // Unlike FindLinksPath, a link id that cannot be loaded is left out of its
                    // path silently, so a returned path can be shorter than the walk.
                    if (linksByIds.TryGetValue(node.LinkId, out var desc))
                        pathLinks.Add(desc);
                }
                result.Add(pathLinks);
            }

            return result;
        }

        /// <summary>
        /// ManyToOne gives [false], OneToMany gives [true], and Unknown gives [false, true]. Any
        /// other value gives an empty list, which makes callers return nothing or false.
        /// </summary>
        private static List<bool> ConvertDirectionToList(TechObjectsTypesLinkDirection direction)
        {
            var result = new List<bool>();
            if (direction == TechObjectsTypesLinkDirection.ManyToOne || direction == TechObjectsTypesLinkDirection.Unknown)
                result.Add(false);
            if (direction == TechObjectsTypesLinkDirection.OneToMany || direction == TechObjectsTypesLinkDirection.Unknown)
                result.Add(true);
            return result;
        }

        private TechObjectDto ConvertDto(GetPropObjects2OutputDto from)
        {
            // External type and state ids are mapped to model ids. Either one becomes 0 when the
            // model has no match.
            var type = Repository.Model.ObjectsTypes.GetByExternalId(from.IdType);
            var state = Repository.Model.StatesTypes.FirstOrDefault(item => item.ExternalId == from.IdState);

            return new TechObjectDto
            {
                Id = from.IdVersion,
                DisplayName = from.Product,
                Name = from.Product,
                TypeId = type?.Id ?? 0,
                StateId = state?.Id ?? 0,
                AccessLevel = from.AccessLevel,
                CheckoutId = from.IdLock,
                Version = from.Version,
                IsReadOnly = GetIsReadOnly(from.IdLock, from.AccessLevel),
                FamilyId = from.MainId,
                ExternalId = from.Location,
            };
        }

        /// <summary>
        /// Builds the child end of a batch link row, carrying the row's link id. Unlike the
        /// property conversion above, FamilyId and ExternalId are not filled.
        /// </summary>
        private TechObject ConvertDto(GetLinkedObjectsForObjectsOutputDto from)
        {
            var type = Repository.Model.ObjectsTypes.GetByExternalId(from.IdType);
            var state = Repository.Model.StatesTypes.FirstOrDefault(item => item.ExternalId == from.IdState);

            var o = new TechObjectDto
            {
                Id = from.IdChild,
                DisplayName = from.Product,
                Name = from.Product,
                TypeId = type?.Id ?? 0,
                StateId = state?.Id ?? 0,
                AccessLevel = from.AccessLevel,
                CheckoutId = from.IdLock,
                Version = from.Version,
                IsReadOnly = GetIsReadOnly(from.IdLock, from.AccessLevel)
            };
            return new TechObject(o, from.IdLink, Repository);
        }

        private TechObjectFindPathResult ConvertDto(FindPathOutputDto from)
        {
            return new TechObjectFindPathResult
            {
                ObjectId = from.IdVersion,
                LinkTypeName = from.LinkType,
                Level = from.Level,
            };
        }

        /// <summary>
        /// An object is writable only when the context has a checkout, the object is either
        /// unlocked or locked by that same checkout, and its access level is at least Edit. For
        /// example, context checkout 5 with object lock 0 and Edit access gives false, while object
        /// lock 8 gives true.
        /// </summary>
        private bool GetIsReadOnly(int checkoutId, int accessLevel)
        {
            if (Repository.Context.CheckoutId == 0)
                return true;
            if (checkoutId > 0 && Repository.Context.CheckoutId != checkoutId)
                return true;
            if (accessLevel < (int)TechFileAccessLevel.Edit)
                return true;
            return false;
        }

        private TechObjectsLink? CreateLinkDescription(ITechObject obj1, ITechObject obj2, int linkId, ITechLinkType linkType, bool isDirectLink, double? quantity, int? linkOrder)
        {
            // The model is always searched with ManyToOne. Only the order of the two object types
            // changes with isDirectLink, and the resulting link puts the object listed first in
            // that search as its first end.
            var otl = isDirectLink
                ? Repository.Model.ObjectsTypesLinks.Find(obj1.Type, obj2.Type, linkType, TechObjectsTypesLinkDirection.ManyToOne)?.FirstOrDefault()
                : Repository.Model.ObjectsTypesLinks.Find(obj2.Type, obj1.Type, linkType, TechObjectsTypesLinkDirection.ManyToOne)?.FirstOrDefault();
            // A pairing of object types and link type that is unknown to the model gives null, and
            // callers drop it.
            if (otl == null)
                return null;
            return new TechObjectsLink(linkId,isDirectLink? obj1 : obj2,  isDirectLink? obj2 : obj1, otl, false, quantity, linkOrder, Repository);
        }

        private async Task<IReadOnlyList<ITechObjectsLink>> Find(ITechObject techObject, string linkName, string? linkedObjectsTypeNameFilter, bool isDirectLink, CancellationToken cancellationToken)
        {
            var loodsmanClient = Repository.LoodsmanClient;
            var linkType = Repository.Model.LinksTypes.FirstOrDefault(item => item.Name == linkName);
            if (linkType == null)
                return new List<ITechObjectsLink>();

            // A non-empty type filter must name a model type, otherwise no links are returned.
            var requiredObjectType = !string.IsNullOrEmpty(linkedObjectsTypeNameFilter)
                ? Repository.Model.ObjectsTypes.GetByName(linkedObjectsTypeNameFilter)
                : null;
            if (!string.IsNullOrEmpty(linkedObjectsTypeNameFilter) && requiredObjectType == null)
                return new List<ITechObjectsLink>();

            // isDirectLink true queries with client flag false, matching what
            // ConvertDirectionToList produces for ManyToOne.
            var links = await loodsmanClient.ObjectInfo.GetLinkedObjects2Async(techObject.Id, linkName, !isDirectLink, false, false, cancellationToken);
            if (!links.Any())
                return new List<ITechObjectsLink>();

            var ids = string.Join(',', links.Select(item => item.VersionId));
            var objectsInfo = await Repository.LoodsmanClient.ObjectInfo.GetPropObjectsAsync(ids, 0, cancellationToken);
            var objectsInfoById = objectsInfo.ToDictionary(item => item.IdVersion, item => item);

            var tasks = new List<Task<ITechObjectsLink?>>();
            foreach (var link in links.Where(link => link.LinkId > 0))
            {
                tasks.Add(Task.Run<ITechObjectsLink?>(() =>
                {
                    if (requiredObjectType != null)
                    {
                        var objectType = Repository.Model.ObjectsTypes.GetByExternalId(link.TypeId);
                        // The linked object passes the filter when its type is the required type
                        // or is derived from it. An unresolved type fails.
                        if (objectType == null || objectType != requiredObjectType && !objectType.IsDerivedFrom(requiredObjectType))
                            return null;
                    }
                    if (!objectsInfoById.TryGetValue(link.VersionId, out var objInfo))
                        return null;
                    var linkedObject = new TechObject(ConvertDto(objInfo), link.LinkId, Repository);
                    return CreateLinkDescription(techObject, linkedObject, link.LinkId, linkType, isDirectLink, link.MaxQuantity, link.LinkOrder);
                })
            );
            }

            await Task.WhenAll(tasks);
            // Results keep the order of the client rows, with rejected rows removed.
            return tasks.Where(task => task.Result != null).Select(task => task.Result!).ToList();
        }
    }
}
