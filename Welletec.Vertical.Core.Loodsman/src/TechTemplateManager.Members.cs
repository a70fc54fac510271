using Welletec.ComplexValues;
using Welletec.Vertical.Loodsman;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Вариативные технологии над PLM. Прототип связан с вариантами связями типа константы
    /// PROTOTYPE_VARIATIVE_LINK_TYPE (прототип - родитель). Вариант разделяет с прототипом его
    /// объекты: корень варианта связан с детьми корня прототипа, а связь объекта, принадлежащего
    /// варианту, с оригинальным объектом хранит в атрибуте PROTOTYPE_ORIGINAL_LINK_ATTR
    /// идентификатор представляемой связи прототипа. Изменённый объект - копия оригинального,
    /// исключённый - тот, для чьей связи в варианте нет представителя.
    /// </summary>
    internal partial class TechTemplateManager
    {
        /// <summary>
        /// These are names of model constants, not type names. GetConstantValue looks each one up
        /// in the model on every use, so the real link and attribute type names always come from
        /// the current model.
        /// </summary>
        private const string PrototypeVariativeLinkTypeConstant = "PROTOTYPE_VARIATIVE_LINK_TYPE";
        private const string PrototypeOriginalLinkAttributeConstant = "PROTOTYPE_ORIGINAL_LINK_ATTR";
        private const string ProductLinkTypeConstant = "COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE";
        private const string TemplateLinkTypeConstant = "TEMPLATE_LINK_TYPE";

        /// <summary>
        /// Supplies the model, the object and link stores, the PLM client, the context checkout and
        /// the change event that Notify raises.
        /// </summary>
        private readonly TechDataRepository _Repository;

        public TechTemplateManager(TechDataRepository repository)
        {
            _Repository = repository;
        }

        #region Вариации и состояния

        /// <inheritdoc />
        public async Task<TechTemplatedType> GetTechnologyTemplatedType(ITechObject technology, CancellationToken cancellationToken)
        {
            // Шаблонная технология - объект типа с маркером "TechTemplatedType" (значение - имя члена перечисления).
            if (Enum.TryParse<TechTemplatedType>(technology?.Type.Markers?.GetByName("TechTemplatedType")?.Value?.ToString(), out var markedType))
            {
                // A marker that parses as an enum member settles the type at once, with no link
                // query, even when the technology's links would say otherwise. A null technology
                // or a missing marker gives a null string, TryParse returns false and the link
                // checks follow.
                return markedType;
            }

            // Without the constant, no link can show the role, so the technology counts as plain.
            var linkTypeName = GetConstantValue(PrototypeVariativeLinkTypeConstant);
            // A null technology also ends here. The marker check above let it through by null
            // propagation.
            if (technology == null || string.IsNullOrEmpty(linkTypeName))
            {
                return TechTemplatedType.None;
            }

            // Unknown direction fetches links of this type at both ends. The link's own Object1
            // and Object2 then tell which end the technology is on.
            var links = await technology.Links.Find(linkTypeName, TechObjectsTypesLinkDirection.Unknown, cancellationToken);
            // The parent end is checked first. A technology that is both parent of a variant and
            // child of another prototype is therefore reported as Prototype.
            if (links.Any(item => item.Object1.Id == technology.Id))
            {
                return TechTemplatedType.Prototype;
            }

            // This point is reached only when the technology is never the parent end. Being the
            // child end of such a link makes it a Variant.
            return links.Any(item => item.Object2.Id == technology.Id) ? TechTemplatedType.Variant : TechTemplatedType.None;
        }

        /// <inheritdoc />
        public async Task<List<TechTemplatedType>> GetTechnologiesTemplatedTypes(List<ITechObject> technologies, CancellationToken cancellationToken)
        {
            // Calls run one after another and the output matches the input one to one, in order,
            // duplicates included. A null entry yields None.
            var result = new List<TechTemplatedType>(technologies.Count);
            foreach (var technology in technologies)
            {
                result.Add(await GetTechnologyTemplatedType(technology, cancellationToken));
            }

            return result;
        }

        /// <inheritdoc />
        public async Task<TechObjectTemplatedStates> GetObjectTemplatedState(ITechObject variativeTechnology, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            // The indexer cannot miss, because the called method seeds a key for every input link
            // id before it classifies anything.
            return (await GetObjectsTemplatedStates(variativeTechnology, new List<ITechObjectsLink> { link }, cancellationToken))[link.Id];
        }

        /// <inheritdoc />
        public async Task<Dictionary<int, TechObjectTemplatedStates>> GetObjectsTemplatedStates(int variativeTechnologyId, List<ITechObjectsLink> links, CancellationToken cancellationToken)
        {
            // The id is resolved to an object so that the object overload below can run
            // FindPrototype on it.
            var technology = await _Repository.Objects.GetById(variativeTechnologyId, cancellationToken);
            if (technology == null)
            {
                // For an unknown technology, every distinct link id maps to Undefined. DistinctBy
                // keeps ToDictionary from throwing when the same link appears twice.
                return links.DistinctBy(item => item.Id).ToDictionary(item => item.Id, _ => TechObjectTemplatedStates.Undefined);
            }

            return await GetObjectsTemplatedStates(technology, links, cancellationToken);
        }

        /// <summary>
        /// Ключ словаря - идентификатор связи. Вне варианта все связи оригинальные; в варианте связь с
        /// идентификатором оригинальной связи - оригинальная, если ведёт к тому же объекту, иначе
        /// изменённая; прочие связи от объектов варианта - новые, от общих с прототипом - оригинальные.
        /// </summary>
        public async Task<Dictionary<int, TechObjectTemplatedStates>> GetObjectsTemplatedStates(ITechObject variativeTechnology, List<ITechObjectsLink> links, CancellationToken cancellationToken)
        {
            // Every distinct id is seeded as Original. That seed is the whole answer when the
            // technology has no prototype or the list is empty.
            var result = links.DistinctBy(item => item.Id).ToDictionary(item => item.Id, _ => TechObjectTemplatedStates.Original);
            // FindPrototype returns null for a prototype or a plain technology, so only real
            // variants go on to the checks below.
            var prototype = await FindPrototype(variativeTechnology, cancellationToken);
            if (prototype == null || result.Count == 0)
            {
                return result;
            }

            // All recorded original ids are read in one batch. Links with no recorded id are
            // absent from this dictionary.
            var originalIds = await GetOriginalLinksIds(links, cancellationToken);
            // The referenced prototype links are loaded once and keyed by id. Distinct avoids
            // asking twice when several variant links record the same original.
            var originalLinks = (await _Repository.ObjectsLinks.GetByIds(originalIds.Values.Distinct(), cancellationToken)).ToDictionary(item => item.Id);
            var ownedParents = new Dictionary<int, bool>();
            foreach (var link in links)
            {
                // Links that record an original are judged only by comparing with that original.
                // Parent ownership is never checked for them.
                if (originalIds.TryGetValue(link.Id, out var originalId))
                {
                    // A recorded original that no longer loads counts as New. Otherwise the child
                    // objects are compared. Example: variant link 50 records 10, and link 10 runs
                    // A→B. If 50 also ends at B it is Original; if it ends at a copy B' it is
                    // Changed.
                    result[link.Id] = !originalLinks.TryGetValue(originalId, out var originalLink) ? TechObjectTemplatedStates.New
                        : originalLink.Object2.Id == link.Object2.Id ? TechObjectTemplatedStates.Original : TechObjectTemplatedStates.Changed;
                    continue;
                }

                // IsVariantOwned makes a PLM path query per object. The answer is therefore cached
                // per parent id, and links under the same parent share it.
                if (!ownedParents.TryGetValue(link.Object1.Id, out var owned))
                {
                    owned = await IsVariantOwned(prototype, variativeTechnology, link.Object1, cancellationToken);
                    ownedParents[link.Object1.Id] = owned;
                }

                // A link with no recorded id is New when its parent belongs to the variant, that
                // is, it was added under the variant root or under a copy. Otherwise it is a
                // prototype link seen through a shared parent and stays Original.
                result[link.Id] = owned ? TechObjectTemplatedStates.New : TechObjectTemplatedStates.Original;
            }

            return result;
        }

        /// <summary>
        /// Для каждого варианта - состояние связи прототипа: исключена, если у неё нет представителя,
        /// изменена, если представитель ведёт к другому объекту, иначе оригинальная (идентификаторы
        /// объекта, родителя и связи - представителя). Не определено, если связь не из прототипа варианта.
        /// </summary>
        public async Task<List<TechObjectStatesByVariantsDto>> GetObjectTemplatedStatesByVariants(ITechObjectsLink link, IReadOnlyList<int> variantsIds, CancellationToken cancellationToken)
        {
            // Entries are added only for variants that the repository returns. Ids that resolve to
            // null are filtered out and get no entry at all.
            var result = new List<TechObjectStatesByVariantsDto>();
            // Caches the path per prototype id, null included, so variants of the same prototype
            // search it only once.
            var paths = new Dictionary<int, IReadOnlyList<ITechObjectsLink>?>();
            foreach (var variant in (await _Repository.Objects.GetByIds(variantsIds, cancellationToken)).Where(item => item != null))
            {
                // The state starts with the prototype link's own ids and Undefined. It stays that
                // way when the variant has no prototype or the link's parent cannot be reached
                // from the prototype root.
                var state = new TechObjectStatesByVariantsDto
                {
                    VariantId = variant.Id,
                    TemplatedState = TechObjectTemplatedStates.Undefined,
                    ObjectId = link.Object2.Id,
                    ParentId = link.Object1.Id,
                    LinkId = link.Id,
                };
                result.Add(state);

                var prototype = await FindPrototype(variant, cancellationToken);
                if (prototype == null)
                {
                    continue;
                }

                if (!paths.TryGetValue(prototype.Id, out var path))
                {
                    // The path runs from the prototype root to the link's parent. WalkVariantLink
                    // then follows it inside each variant.
                    path = await FindPathFromRoot(prototype.Id, link.Object1, cancellationToken);
                    paths[prototype.Id] = path;
                }

                if (path == null)
                {
                    continue;
                }

                var variantLink = await WalkVariantLink(variant, path, link, cancellationToken);
                if (variantLink == null)
                {
                    state.TemplatedState = TechObjectTemplatedStates.Excluded;
                    continue;
                }

                state.TemplatedState = variantLink.Object2.Id == link.Object2.Id ? TechObjectTemplatedStates.Original : TechObjectTemplatedStates.Changed;
                state.ObjectId = variantLink.Object2.Id;
                state.ParentId = variantLink.Object1.Id;
                state.LinkId = variantLink.Id;
            }

            return result;
        }

        /// <summary>
        /// Объекты, которые заменяют указанный в вариантах всех прототипов, в которые он входит.
        /// </summary>
        public async Task<IReadOnlyList<ITechObject>> GetChangedObjects(ITechObject originalObj, CancellationToken cancellationToken)
        {
            // A set, because the same copy can be reported through several parent links or
            // prototypes.
            var changedIds = new HashSet<int>();
            // Every link that has the object as its child is checked. The object can sit under
            // several parents, and each position can be changed separately in a variant.
            var parentsLinks = await GetParentsLinks(originalObj, cancellationToken);
            // FindPrototypesAbove stops at the first prototype on each upward branch, so only the
            // nearest enclosing prototypes are asked about.
            foreach (var prototype in await FindPrototypesAbove(originalObj, cancellationToken))
            {
                var variantsIds = (await GetVariativeTechnologies(prototype, cancellationToken)).Select(item => item.Id).ToList();
                foreach (var link in parentsLinks)
                {
                    var states = await GetObjectTemplatedStatesByVariants(link, variantsIds, cancellationToken);
                    // ObjectId of a Changed state is the copy that stands in for the original
                    // object in that variant.
                    changedIds.UnionWith(states.Where(item => item.TemplatedState == TechObjectTemplatedStates.Changed).Select(item => item.ObjectId));
                }
            }

            // The collected copy ids are resolved to objects in one call.
            return await _Repository.Objects.GetByIds(changedIds, cancellationToken);
        }

        /// <summary>
        /// Связи вариантов, представляющие связь прототипа изменённой.
        /// </summary>
        public async Task<IReadOnlyList<int>> GetChangedExternalObjectsLinksId(ITechObjectsLink originalLink, CancellationToken cancellationToken)
        {
            var result = new List<int>();
            // The search starts from the link's parent, because the link belongs to the
            // composition of whatever contains that parent.
            foreach (var prototype in await FindPrototypesAbove(originalLink.Object1, cancellationToken))
            {
                var variantsIds = (await GetVariativeTechnologies(prototype, cancellationToken)).Select(item => item.Id).ToList();
                var states = await GetObjectTemplatedStatesByVariants(originalLink, variantsIds, cancellationToken);
                result.AddRange(states.Where(item => item.TemplatedState == TechObjectTemplatedStates.Changed).Select(item => item.LinkId));
            }

            return result.Distinct().ToList();
        }

        /// <summary>
        /// Прототип варианта; для самого прототипа - он сам, вне вариаций - null.
        /// </summary>
        public async Task<ITechObject> GetPrototypeTechnology(ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            // The order matters: a technology that is itself a variant returns its prototype even
            // if it also has variants. Otherwise it returns itself when it has at least one
            // variant, and null when it has none.
            return await FindPrototype(variativeTechnology, cancellationToken)
                ?? ((await GetVariativeTechnologies(variativeTechnology, cancellationToken)).Count > 0 ? variativeTechnology : null);
        }

        /// <inheritdoc />
        public async Task<IReadOnlyList<ITechObject>> GetVariativeTechnologies(ITechObject prototypeTechnology, CancellationToken cancellationToken)
        {
            // Without the constant, no variant can be recognised, so the list is empty.
            var linkTypeName = GetConstantValue(PrototypeVariativeLinkTypeConstant);
            if (string.IsNullOrEmpty(linkTypeName))
            {
                return new List<ITechObject>();
            }

            var links = await prototypeTechnology.Links.Find(linkTypeName, TechObjectsTypesLinkDirection.Unknown, cancellationToken);
            // Only links where the prototype is the parent end count. DistinctBy collapses several
            // links that lead to the same variant.
            return links.Where(item => item.Object1.Id == prototypeTechnology.Id).Select(item => item.Object2).DistinctBy(item => item.Id).ToList();
        }

        /// <inheritdoc />
        public async Task<bool> HasVariativeTechnologies(ITechObject prototypeTechnology, CancellationToken cancellationToken)
        {
            return (await GetVariativeTechnologies(prototypeTechnology, cancellationToken)).Count > 0;
        }

        /// <summary>
        /// Для корня варианта - прототип, для общего с прототипом объекта - он сам, для изменённого -
        /// объект представляемой связи прототипа, для нового - null. Вне вариантов - сам объект.
        /// </summary>
        public async Task<ITechObject> GetOriginalObject(ITechObject variativeTechnology, ITechObject variativeObj, CancellationToken cancellationToken)
        {
            // Outside a variant, every object is its own original.
            var prototype = await FindPrototype(variativeTechnology, cancellationToken);
            if (prototype == null)
            {
                return variativeObj;
            }

            // The variant root stands in for the prototype root.
            if (variativeObj.Id == variativeTechnology.Id)
            {
                return prototype;
            }

            // An object still shared with the prototype is its own original.
            if (!await IsVariantOwned(prototype, variativeTechnology, variativeObj, cancellationToken))
            {
                return variativeObj;
            }

            // The last link on the path from the variant root is the one that brings the object
            // in. No such path gives null.
            var link = (await FindPathFromRoot(variativeTechnology.Id, variativeObj, cancellationToken))?.LastOrDefault();
            if (link == null)
            {
                return null;
            }

            var originalIds = await GetOriginalLinksIds(new List<ITechObjectsLink> { link }, cancellationToken);
            // The original is the child of the recorded prototype link. A variant-owned object
            // whose link records nothing, which is a New object, or whose recorded link no longer
            // loads, gives null.
            return originalIds.TryGetValue(link.Id, out var originalId) ? (await _Repository.ObjectsLinks.GetById(originalId, cancellationToken))?.Object2 : null;
        }

        /// <inheritdoc />
        public async Task<Dictionary<int, ITechObject>> GetOriginalObjects(int variativeTechnologyId, IReadOnlyList<ITechObject> variativeObjects, CancellationToken cancellationToken)
        {
            // Resolves the id so that the object overload can be used.
            var technology = await _Repository.Objects.GetById(variativeTechnologyId, cancellationToken);
            if (technology == null)
            {
                // An unknown technology maps each distinct object to null. This differs from the
                // object overload, where a non-variant technology maps objects to themselves.
                return variativeObjects.DistinctBy(item => item.Id).ToDictionary(item => item.Id, _ => (ITechObject)null);
            }

            return await GetOriginalObjects(technology, variativeObjects, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<Dictionary<int, ITechObject>> GetOriginalObjects(ITechObject variativeTechnology, IReadOnlyList<ITechObject> variativeObjects, CancellationToken cancellationToken)
        {
            // Results are keyed by object id. Duplicates are dropped by DistinctBy before any
            // lookup runs.
            var result = new Dictionary<int, ITechObject>();
            foreach (var obj in variativeObjects.DistinctBy(item => item.Id))
            {
                // Each object is resolved on its own, so FindPrototype and the path queries repeat
                // for every entry.
                result[obj.Id] = await GetOriginalObject(variativeTechnology, obj, cancellationToken);
            }

            return result;
        }

        #endregion

        #region Изменения вариантов

        /// <summary>
        /// Создаёт объект типа прототипа, связывает с ним прототип и ДСЕ (связью константы
        /// COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE) и связывает его с детьми корня прототипа, кроме вариантов и ДСЕ.
        /// </summary>
        public async Task<ITechObject> CreateVariativeTechnology(ITechObject prototypeTechnology, ITechObject dse, CancellationToken cancellationToken)
        {
            // The variant link type is required and throws TechConstantException when missing. The
            // product link type is optional.
            var variativeLinkTypeName = GetRequiredConstantValue(PrototypeVariativeLinkTypeConstant);
            var productLinkTypeName = GetConstantValue(ProductLinkTypeConstant);
            // Names and link type are resolved before anything is created. A missing constant or
            // link type therefore fails before a half-built variant exists.
            var variativeLinkType = GetLinkType(variativeLinkTypeName);

            // The variant takes the prototype's type and a combined name. Example: prototype
            // "Route" and DSE "Shaft" give "Route (Shaft)". A null result from Create throws.
            var variant = await _Repository.Objects.Create(prototypeTechnology.Type, $"{prototypeTechnology.Name} ({dse.Name})", cancellationToken)
                ?? throw new InvalidOperationException(Resources.FailedToGetCreatedObject);
            // One notification per created object or link, in the order they are made.
            Notify(ServerMessageType.ObjectCreated, variant.ToDto());
            // This link is what makes the new object a variant for FindPrototype and
            // GetTechnologyTemplatedType.
            NotifyLinkCreated(await prototypeTechnology.Links.Create(variant, variativeLinkType, cancellationToken));
            // The DSE is linked only when the product constant is set. Otherwise the DSE is not
            // linked at all.
            if (!string.IsNullOrEmpty(productLinkTypeName))
            {
                NotifyLinkCreated(await variant.Links.Create(dse, GetLinkType(productLinkTypeName), cancellationToken));
            }

            foreach (var link in await GetChildrenLinks(prototypeTechnology, cancellationToken))
            {
                var linkTypeName = link.ObjectsTypesLink.LinkType.Name;
                // Links to the prototype's variants and to its DSE are skipped. They describe the
                // prototype itself and are not part of the shared composition. When the product
                // constant is missing, the second comparison is with null and matches no named
                // link type.
                if (linkTypeName == variativeLinkTypeName || linkTypeName == productLinkTypeName)
                {
                    continue;
                }

                await CreateVariativeLink(link, variant, cancellationToken);
            }

            return variant;
        }

        /// <summary>
        /// Заменяет в варианте оригинальный объект связи его копией (объекты-родители, общие с
        /// прототипом, заменяются так же). Возвращает созданные связи, последняя - с копией объекта.
        /// </summary>
        public async Task<IReadOnlyList<ITechObjectsLink>> ChangeObjectInVariativeTechnology(ITechObjectsLink link, ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            // Throws when the technology is not a variant.
            var prototype = await GetRequiredPrototype(variativeTechnology, cancellationToken);
            // Locking runs before any copy is made, so a conflicting checkout stops the action
            // with nothing changed.
            await LockInContextCheckout(prototype, variativeTechnology, link, VariativeTechnologyActionType.ChangeObject, cancellationToken);
            // ChangeLink first makes the parent the variant's own when it is shared, so the result
            // lists those parent copies first and the copy of this object last.
            return await ChangeLink(prototype, variativeTechnology, link, cancellationToken);
        }

        /// <summary>
        /// Удаляет из варианта представителя связи прототипа (с копией, если объект был изменён).
        /// Возвращает связи, созданные при замене объектов-родителей.
        /// </summary>
        public async Task<IReadOnlyList<ITechObjectsLink>> ExcludeObjectInVariativeTechnology(ITechObjectsLink link, ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            var prototype = await GetRequiredPrototype(variativeTechnology, cancellationToken);
            await LockInContextCheckout(prototype, variativeTechnology, link, VariativeTechnologyActionType.ExcludeObject, cancellationToken);

            // created holds the links made while a shared parent was replaced by a copy. These are
            // returned so the caller sees them.
            var (ownedLink, created) = await GetOwnedLink(prototype, variativeTechnology, link, cancellationToken);
            var originalIds = await GetOriginalLinksIds(new List<ITechObjectsLink> { ownedLink }, cancellationToken);
            // Only a link that records a prototype original can be excluded. New links in the
            // variant are refused here.
            if (!originalIds.TryGetValue(ownedLink.Id, out var originalId))
            {
                throw new InvalidOperationException(Resources.ObjectCantBeChangedInVariativeTechnology);
            }

            if ((await _Repository.ObjectsLinks.GetById(originalId, cancellationToken))?.Object2.Id is { } originalObjId && originalObjId != ownedLink.Object2.Id)
            {
                await _Repository.Objects.Delete(ownedLink, true, cancellationToken);
            }
            else
            {
                await _Repository.ObjectsLinks.DeleteById(ownedLink.Id, cancellationToken);
            }

            Notify(ServerMessageType.LinkDeleted, ownedLink.ToDto());
            return created;
        }

        /// <summary>
        /// Возвращает в вариант оригинальный объект изменённой или исключённой связи. Исключённый
        /// вместе с родителем объект восстанавливается вместе с родителем только при isRecursive.
        /// </summary>
        public async Task<IReadOnlyList<ITechObjectsLink>> RestoreObjectInVariativeTechnology(ITechObjectsLink link, ITechObject variativeTechnology, bool isRecursive, CancellationToken cancellationToken)
        {
            var prototype = await GetRequiredPrototype(variativeTechnology, cancellationToken);
            // A restore needs the context checkout. A lookup that returns null throws before
            // anything is read or changed.
            var checkout = await _Repository.Checkouts.GetById(_Repository.Context.CheckoutId, cancellationToken: cancellationToken)
                ?? throw new InvalidOperationException(Vertical.Resources.NotFoundCheckOutById);

            var info = await GetTechlonogiesActualLinksNotExternalObject(link, variativeTechnology, cancellationToken);
            if (info.Item1 == null)
            {
                throw new InvalidOperationException(Vertical.Resources.NotFoundActualVersionOfOriginalObject);
            }

            // A changed object takes its own path through MakeActualVersionForExcludedObject. Its
            // single link is the whole result, and isRecursive is not used.
            if (info.Item2 != null)
            {
                return new List<ITechObjectsLink>
                {
                    await MakeActualVersionForExcludedObject((ITechTechnology)prototype, (ITechTechnology)variativeTechnology, link, checkout, cancellationToken)
                };
            }

            if (await FindVariantLink(prototype, variativeTechnology, info.Item1, cancellationToken) != null)
            {
                throw new InvalidOperationException(Vertical.Resources.CannotRestoreObjectInStateOriginal);
            }

            // Without isRecursive the parent must still be present in the variant. A null from
            // FindVariantObject means the parent is excluded as well.
            if (!isRecursive && await FindVariantObject(prototype, variativeTechnology, info.Item1.Object1, cancellationToken) == null)
            {
                throw new InvalidOperationException(Vertical.Resources.NotFoundActualVersionOfChangedParentObject);
            }

            // The states decide whether LockOriginalObjectsInCheckout also checks the link's
            // child.
            var states = await GetObjectsTemplatedStates(variativeTechnology, new List<ITechObjectsLink> { info.Item1 }, cancellationToken);
            await LockOriginalObjectsInCheckout(prototype, variativeTechnology, checkout, [info.Item1], states, VariativeTechnologyActionType.RestoreObject, cancellationToken);
            // The recursive restore brings back excluded parents first. A null result means no
            // parent chain from the prototype root was found.
            var restored = await RestoreExcludedObjectIfParentExclude(prototype, variativeTechnology, info.Item1, checkout, cancellationToken)
                ?? throw new InvalidOperationException(Vertical.Resources.NotFoundActualVersionOfChangedParentObject);
            return new List<ITechObjectsLink> { restored };
        }

        /// <summary>
        /// Связывает объекты; в варианте - под объектом варианта, заменяя общего с прототипом
        /// родителя, в прототипе - также во всех вариантах, где родитель представлен своим объектом.
        /// </summary>
        public async Task<TechObjectsLinkTemplatedCreationResult> AddChildObject(ITechObject technology, ITechObject parent, ITechObject child, ITechLinkType linkType, CancellationToken cancellationToken)
        {
            // The technology's role decides both where the link goes and whether it spreads to
            // variants.
            var templatedType = await GetTechnologyTemplatedType(technology, cancellationToken);
            if (templatedType == TechTemplatedType.Variant)
            {
                // In a variant, a parent shared with the prototype is first replaced by a copy, so
                // the new child never appears in the prototype.
                var owner = await GetOwnedObject(await GetRequiredPrototype(technology, cancellationToken), technology, parent, cancellationToken);
                var ownLink = await owner.Links.Create(child, linkType, cancellationToken);
                NotifyLinkCreated(ownLink);
                // A link added inside a variant stays there, so no variant links are reported.
                return new TechObjectsLinkTemplatedCreationResult { Link = ownLink, VariativeLinks = new List<ITechObjectsLink>() };
            }

            // In a prototype or a plain technology, the link goes under the given parent itself.
            var link = await parent.Links.Create(child, linkType, cancellationToken);
            NotifyLinkCreated(link);
            return new TechObjectsLinkTemplatedCreationResult
            {
                Link = link,
                VariativeLinks = templatedType == TechTemplatedType.Prototype ? await CreateVariativeLinks(technology, link, cancellationToken) : new List<ITechObjectsLink>(),
            };
        }

        /// <summary>
        /// Переносит объект связи к новому родителю: связывает через AddChildObject с атрибутами
        /// прежней связи и удаляет прежнюю через DeleteLink.
        /// </summary>
        public async Task<TechObjectsLinkTemplatedCreationResult> AddMovingObject(ITechObject technology, ITechObject parent, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            var originalLinkAttributeName = GetConstantValue(PrototypeOriginalLinkAttributeConstant);
            // Entries with id -1 are left out together with the original-link attribute. When the
            // constant is missing the second condition compares with null and drops nothing by
            // name.
            var attributes = (await link.Attributes.GetAll(cancellationToken))
                .Where(item => item.Id != -1 && item.ObjectsTypesLinkAttribute.AttributeType.Name != originalLinkAttributeName).ToList();

            // The object, link type and technology role are taken from the old link, so the new
            // link is placed exactly as AddChildObject would place it.
            var result = await AddChildObject(technology, parent, link.Object2, link.ObjectsTypesLink.LinkType, cancellationToken);
            if (attributes.Count > 0)
            {
                foreach (var newLink in result.VariativeLinks.Prepend(result.Link))
                {
                    await newLink.CopyAttributesValues(attributes, cancellationToken);
                }
            }

            await DeleteLink(technology, link, cancellationToken);
            return result;
        }

        /// <summary>
        /// Копирует объект связи рекурсивно под родителя; в варианте копия - новый объект варианта,
        /// в прототипе - связывается и во всех вариантах, где родитель представлен своим объектом.
        /// </summary>
        public async Task<TechObjectTemplatedCopyResult> CreateCopy(ITechObject technology, ITechObject parent, ITechObjectsLink prototypeLink, CancellationToken cancellationToken)
        {
            var templatedType = await GetTechnologyTemplatedType(technology, cancellationToken);
            // In a variant, the copy goes under the variant's own object, copying a shared parent
            // first if needed.
            var owner = templatedType == TechTemplatedType.Variant
                ? await GetOwnedObject(await GetRequiredPrototype(technology, cancellationToken), technology, parent, cancellationToken)
                : parent;

            // The copy is made from the given link under the chosen owner. A null link in the
            // result means nothing was linked, and the result is returned with its descriptions
            // and no notification.
            var copy = await _Repository.Objects.CreateCopy(owner, prototypeLink, true, cancellationToken);
            var result = new TechObjectTemplatedCopyResult { Object = copy.Object, Link = copy.Link, Descriptions = copy.Descriptions, VariativeLinks = new List<ITechObjectsLink>() };
            if (copy.Link == null)
            {
                return result;
            }

            NotifyLinkCreated(copy.Link);
            if (templatedType == TechTemplatedType.Variant)
            {
                // Скопированные связи могли унести идентификаторы оригинальных связей - копия варианту своя.
                var copiedLinks = copy.Object != null ? await _Repository.ObjectsLinks.GetAllRecursive(copy.Object, cancellationToken) : new List<ITechObjectsLink>();
                // Clearing the recorded ids on the new link and on every link below the copy makes
                // the copied subtree New in the variant instead of standing in for prototype
                // links.
                await ClearOriginalLinksIds(copiedLinks.Prepend(copy.Link).ToList(), cancellationToken);
            }
            else if (templatedType == TechTemplatedType.Prototype)
            {
                // In a prototype, the copied link is repeated in each variant that owns the
                // parent.
                result.VariativeLinks = await CreateVariativeLinks(technology, copy.Link, cancellationToken);
            }

            return result;
        }

        /// <summary>
        /// Создаёт версию. В прототипе для корня - по rootVersionCreationType версии прототипа и/или
        /// вариантов, для объекта - версию в прототипе и по versionCreationType переводит на неё
        /// оригинальные связи вариантов и/или создаёт версии изменённых объектов. В варианте - версию
        /// варианта или объекта варианта.
        /// </summary>
        public async Task<VariativeVersionCreationResult> CreateVersion(ITechObject technology, TechTemplatedType templatedType, ITechObject obj, ITechObjectsLink parentLink, IReadOnlyList<ITechObjectsLink> links, int versionSegmentIndexToIncrease, RootVariativeVersionCreationType? rootVersionCreationType, VariativeVersionCreationType? versionCreationType, CancellationToken cancellationToken)
        {
            // An explicit, non-empty link chain wins. Otherwise the single parent link is used,
            // and when that is null too the chain is null.
            var chain = links?.Count > 0 ? links : parentLink != null ? new List<ITechObjectsLink> { parentLink } : null;
            var prototype = await FindPrototype(technology, cancellationToken);
            // For any variant technology the whole request goes to CreateVersionInVariant, and
            // both creation types are ignored.
            if (prototype != null)
            {
                return await CreateVersionInVariant(prototype, technology, obj, chain, versionSegmentIndexToIncrease, cancellationToken);
            }

            // The root of a prototype or plain technology is versioned together with its variants.
            // With no root type given, only the prototype gets a version.
            if (obj.Id == technology.Id)
            {
                return await CreatePrototypeVersion(technology, chain, versionSegmentIndexToIncrease, rootVersionCreationType ?? RootVariativeVersionCreationType.PrototypeVersion, cancellationToken);
            }

            // An object inside a prototype is versioned first. Variants are updated only
            // afterwards and only when the chain names the link into the object.
            var created = await _Repository.Objects.CreateVersion(obj, chain, versionSegmentIndexToIncrease, cancellationToken);
            var result = new VariativeVersionCreationResult
            {
                Prototype = technology,
                TargetObject = created.TargetObject,
                InitialObject = created.InitialObject,
                Links = created.Links,
            };
            var objLink = chain?.FirstOrDefault(item => item.Object2.Id == obj.Id);
            if (objLink == null)
            {
                return result;
            }

            var creationType = versionCreationType ?? VariativeVersionCreationType.OriginalVersions;
            foreach (var variant in await GetVariativeTechnologies(technology, cancellationToken))
            {
                try
                {
                    var variantLink = await FindVariantLink(technology, variant, objLink, cancellationToken);
                    // A variant is skipped when the link is excluded in it, or when the walk
                    // returned the prototype link itself because the variant shares the parent and
                    // already sees the new version.
                    if (variantLink == null || variantLink.Id == objLink.Id)
                    {
                        result.SkippedObjects.Add(variant);
                    }
                    else if (variantLink.Object2.Id == obj.Id && creationType.HasFlag(VariativeVersionCreationType.OriginalVersions))
                    {
                        await _Repository.LoodsmanClient.EditObject.MoveLinkToVersionAsync(new MoveLinkToVersionDto { LinkId = variantLink.Id, VersionId = created.TargetObject.Id }, cancellationToken);
                        result.CreatedVariants.Add(variant);
                    }
                    else if (variantLink.Object2.Id != obj.Id && creationType.HasFlag(VariativeVersionCreationType.ChangedVersions))
                    {
                        await _Repository.Objects.CreateVersion(variantLink.Object2, new List<ITechObjectsLink> { variantLink }, versionSegmentIndexToIncrease, cancellationToken);
                        result.CreatedVariants.Add(variant);
                    }
                    else
                    {
                        result.SkippedObjects.Add(variant);
                    }
                }
                catch (Exception)
                {
                    // A failure in one variant is recorded and the loop goes on. The prototype
                    // version and the variants already handled stay as they are.
                    result.FailedObjects.Add(variant);
                }
            }

            return result;
        }

        /// <summary>
        /// Создаёт копию связи; в прототипе - также во всех вариантах, где родитель представлен своим объектом.
        /// </summary>
        public async Task<TechObjectsLinkTemplatedCreationResult> CreateLink(ITechObject technology, ITechObject object1, ITechObject object2, ITechLinkType linkType, ITechObjectsLink copyLink, List<ITechObjectsLinkAttribute> copyAttributes, CancellationToken cancellationToken)
        {
            // A sample link makes the new link a copy of that sample, so its link type comes from
            // the sample and linkType is not used.
            var result = copyLink != null
                ? await CreateLinkFromCopy(technology, object1, object2, copyLink, cancellationToken)
                : await AddChildObject(technology, object1, object2, linkType, cancellationToken);
            if (copyAttributes?.Count > 0)
            {
                foreach (var link in result.VariativeLinks.Prepend(result.Link))
                {
                    await link.CopyAttributesValues(copyAttributes, cancellationToken);
                }
            }

            return result;
        }

        /// <summary>
        /// Удаляет связь: в варианте - представителя связи (заменяя общего родителя), в прототипе -
        /// также её представителей в вариантах (с копиями изменённых объектов).
        /// </summary>
        public async Task DeleteLink(ITechObject technology, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            // In a variant only its own link is removed. A shared parent is copied first, so the
            // prototype keeps its link.
            var templatedType = await GetTechnologyTemplatedType(technology, cancellationToken);
            if (templatedType == TechTemplatedType.Variant)
            {
                // The parent copies made on the way are not reported by this method.
                var (ownedLink, _) = await GetOwnedLink(await GetRequiredPrototype(technology, cancellationToken), technology, link, cancellationToken);
                await _Repository.ObjectsLinks.DeleteById(ownedLink.Id, cancellationToken);
                Notify(ServerMessageType.LinkDeleted, ownedLink.ToDto());
                return;
            }

            if (templatedType == TechTemplatedType.Prototype)
            {
                foreach (var variantLink in await GetVariativeLinks(technology, link, cancellationToken))
                {
                    await DeleteVariativeLink(variantLink, link, cancellationToken);
                }
            }

            // Reached for both prototype and plain technologies.
            await _Repository.ObjectsLinks.DeleteById(link.Id, cancellationToken);
            Notify(ServerMessageType.LinkDeleted, link.ToDto());
        }

        /// <summary>
        /// Отказывает, если объект связи изменён в каком-либо варианте; иначе удаляет представителей
        /// связи в вариантах и саму связь с объектом.
        /// </summary>
        public async Task<TechObjectDeleteResultDto> DeleteObjectFromPrototypeTechnology(ITechObject prototypeTechnology, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            var variantsLinks = await GetVariativeLinks(prototypeTechnology, link, cancellationToken);
            var changedLink = variantsLinks.FirstOrDefault(item => item.Object2.Id != link.Object2.Id);
            if (changedLink != null)
            {
                // Nothing is deleted in this case. The result names the object and carries the
                // reason.
                return new TechObjectDeleteResultDto
                {
                    Object = link.Object2.ToDto(),
                    WasDelete = false,
                    ErrorsMessages = new List<string> { Resources.ObjectIsChangedInVariativeTechnology },
                };
            }

            foreach (var variantLink in variantsLinks)
            {
                await DeleteVariativeLink(variantLink, link, cancellationToken);
            }

            // The object goes with its link only after no variant still points at it.
            return await _Repository.Objects.Delete(link, true, cancellationToken);
        }

        /// <summary>
        /// Ставит связь на место целевой; в варианте - представителя связи, в прототипе - также
        /// представителей в вариантах на место представителей целевой связи.
        /// </summary>
        public async Task ChangeLinkOrder(ITechObjectsLink link, ITechObjectsLink targetLink, ITechObject technology, CancellationToken cancellationToken)
        {
            var templatedType = await GetTechnologyTemplatedType(technology, cancellationToken);
            if (templatedType == TechTemplatedType.Variant)
            {
                // The variant's own link is found first, copying a shared parent if needed.
                var (ownedLink, _) = await GetOwnedLink(await GetRequiredPrototype(technology, cancellationToken), technology, link, cancellationToken);
                var ownedTarget = targetLink.Object1.Id == ownedLink.Object1.Id ? targetLink : await FindChildLinkByOriginal(ownedLink.Object1, targetLink, cancellationToken);
                await ownedLink.ChangeOrder((ownedTarget ?? targetLink).Order, cancellationToken);
                return;
            }

            // The prototype or plain link moves first. For a plain technology that is all.
            await link.ChangeOrder(targetLink.Order, cancellationToken);
            if (templatedType != TechTemplatedType.Prototype)
            {
                return;
            }

            foreach (var variantLink in await GetVariativeLinks(technology, link, cancellationToken))
            {
                var variantTarget = await FindChildLinkByOriginal(variantLink.Object1, targetLink, cancellationToken);
                if (variantTarget != null)
                {
                    await variantLink.ChangeOrder(variantTarget.Order, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Нумерует детей родителя в прототипе и переносит номера на представителей связей в вариантах,
        /// где родитель представлен своим объектом.
        /// </summary>
        public async Task<List<TechObjectsLinksRenumerateResult>> RenumerateChildrenInPrototypeTechnology(ITechObject prototypeTechnology, ITechObject parentObject, string filter, CancellationToken cancellationToken)
        {
            // Numbering is done on the prototype parent. Its results carry the link id, attribute
            // name and new value for each child.
            var results = await parentObject.RenumerateChildren(filter, cancellationToken);
            // A null or empty result is returned as it is, and no variant is touched.
            if (results == null || results.Count == 0)
            {
                return results;
            }

            foreach (var variant in await GetVariativeTechnologies(prototypeTechnology, cancellationToken))
            {
                var variantParent = await FindVariantObject(prototypeTechnology, variant, parentObject, cancellationToken);
                // An excluded parent has nothing to number. A shared parent already shows the
                // prototype's numbered links.
                if (variantParent == null || variantParent.Id == parentObject.Id)
                {
                    continue;
                }

                var links = await GetChildrenLinks(variantParent, cancellationToken);
                var originalIds = await GetOriginalLinksIds(links, cancellationToken);
                foreach (var item in results)
                {
                    var variantLink = links.FirstOrDefault(link => originalIds.TryGetValue(link.Id, out var originalId) && originalId == item.LinkId);
                    var attribute = variantLink != null ? await variantLink.Attributes.GetByName(item.AttributeName, cancellationToken) : null;
                    if (attribute != null)
                    {
                        await attribute.SetValue(item.AttributeValue, cancellationToken);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Меняет количество; в варианте - у представителя связи, в прототипе - также у
        /// представителей в вариантах, не менявших количество.
        /// </summary>
        public async Task ChangeLinkQuantity(ITechObject technology, ITechObjectsLink link, double minQuantity, double maxQuantity, CancellationToken cancellationToken)
        {
            var templatedType = await GetTechnologyTemplatedType(technology, cancellationToken);
            if (templatedType == TechTemplatedType.Variant)
            {
                // In a variant, only the variant's own link changes, so the prototype keeps its
                // quantity.
                var (ownedLink, _) = await GetOwnedLink(await GetRequiredPrototype(technology, cancellationToken), technology, link, cancellationToken);
                await ownedLink.ChangeQuantity(minQuantity, maxQuantity, cancellationToken);
                return;
            }

            var oldQuantity = link.Quantity;
            await link.ChangeQuantity(minQuantity, maxQuantity, cancellationToken);
            if (templatedType != TechTemplatedType.Prototype)
            {
                return;
            }

            foreach (var variantLink in (await GetVariativeLinks(technology, link, cancellationToken)).Where(item => item.Quantity == oldQuantity))
            {
                await variantLink.ChangeQuantity(minQuantity, maxQuantity, cancellationToken);
            }
        }

        /// <summary>
        /// Меняет значение атрибута объекта прототипа и его представителей в вариантах, где значение
        /// не менялось.
        /// </summary>
        public async Task UpdateAttributeInPrototypeTechnology(ITechObject prototypeTechnology, ITechObjectAttribute attribute, ComplexValue complexValue, CancellationToken cancellationToken)
        {
            // The old display value is read before SetValue, so variant objects still showing it
            // can be told apart from edited ones.
            var oldValue = attribute.DisplayValue;
            await attribute.SetValue(complexValue, cancellationToken);
            // The technology's role is not checked. A technology without variants changes only the
            // given attribute.
            foreach (var variant in await GetVariativeTechnologies(prototypeTechnology, cancellationToken))
            {
                var variantObject = await FindVariantObject(prototypeTechnology, variant, attribute.Object, cancellationToken);
                if (variantObject == null || variantObject.Id == attribute.Object.Id)
                {
                    continue;
                }

                // The variant copy's attribute is found by attribute type name, because it belongs
                // to a different object.
                var variantAttribute = await variantObject.Attributes.GetByName(attribute.ObjectTypeAttribute.AttributeType.Name, cancellationToken);
                // Values are compared as display strings. A copy whose value was edited in its
                // variant keeps that value.
                if (variantAttribute != null && variantAttribute.DisplayValue == oldValue)
                {
                    await variantAttribute.SetValue(complexValue, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Меняет значение атрибута связи прототипа и её представителей в вариантах, где значение
        /// не менялось.
        /// </summary>
        public async Task UpdateAttributeInPrototypeTechnology(ITechObject prototypeTechnology, ITechObjectsLinkAttribute attribute, ComplexValue complexValue, CancellationToken cancellationToken)
        {
            // The old display value is taken before the change, for the same comparison as the
            // object overload.
            var oldValue = attribute.DisplayValue;
            await attribute.SetValue(complexValue, cancellationToken);
            foreach (var variantLink in await GetVariativeLinks(prototypeTechnology, attribute.Link, cancellationToken))
            {
                var variantAttribute = await variantLink.Attributes.GetByName(attribute.ObjectsTypesLinkAttribute.AttributeType.Name, cancellationToken);
                if (variantAttribute != null && variantAttribute.DisplayValue == oldValue)
                {
                    await variantAttribute.SetValue(complexValue, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Связывает объект с присоединяемой технологией связью константы TEMPLATE_LINK_TYPE через AddChildObject.
        /// </summary>
        public async Task<ITechObjectsLink> ConnectTechnology(ITechObject technology, ITechObject obj, ITechObject connectingTechnology, CancellationToken cancellationToken)
        {
            // The link type constant is required, and its link type must exist in the model.
            var linkType = GetLinkType(GetRequiredConstantValue(TemplateLinkTypeConstant));
            // Goes through AddChildObject, so in a variant a shared parent is copied first, and in
            // a prototype the link is repeated in the variants.
            return (await AddChildObject(technology, obj, connectingTechnology, linkType, cancellationToken)).Link;
        }

        /// <summary>
        /// Выполняет сборку через менеджер сборок; в варианте - на объекте варианта (общий с
        /// прототипом объект заменяется), в прототипе новая связь появляется и в вариантах.
        /// </summary>
        public async Task<AddGatheringResult> AddGathering(ITechObject technology, ITechObject obj, ITechObjectsLink targetLink, IReadOnlyList<int> targetGatheringPath, ITechObjectsLink sourceLink, IReadOnlyList<List<int>> sourceGatheringPaths, ITechLinkType linkType, GatheringActionType gatheringActionType, IReadOnlyList<ITechObjectsLinkAttribute> linkAttributes, CancellationToken cancellationToken)
        {
            var templatedType = await GetTechnologyTemplatedType(technology, cancellationToken);
            if (templatedType == TechTemplatedType.Variant)
            {
                // In a variant, the gathering is applied to the variant's own object, copying it
                // first if it is shared.
                var owner = await GetOwnedObject(await GetRequiredPrototype(technology, cancellationToken), technology, obj, cancellationToken);
                if (owner.Id != obj.Id && targetLink != null)
                {
                    targetLink = await FindChildLinkByOriginal(owner, targetLink, cancellationToken);
                }

                // The gathering result in a variant is not repeated anywhere else.
                return await _Repository.GatheringManager.AddGathering(owner, targetLink, targetGatheringPath, sourceLink, sourceGatheringPaths, linkType, gatheringActionType, linkAttributes, cancellationToken);
            }

            var result = await _Repository.GatheringManager.AddGathering(obj, targetLink, targetGatheringPath, sourceLink, sourceGatheringPaths, linkType, gatheringActionType, linkAttributes, cancellationToken);
            // Only a gathering that made a new link without a target is repeated into the
            // variants. A gathering into an existing target link is not repeated.
            if (templatedType == TechTemplatedType.Prototype && targetLink == null && result?.Link != null)
            {
                await CreateVariativeLinks(technology, result.Link, cancellationToken);
            }

            return result;
        }

        #endregion

        #region Вспомогательные методы половины MakeActualVersionForExcludedObject

        /// <summary>
        /// Проверяет, что объекты, которые действие затрагивает (родители связей и, при восстановлении
        /// изменённого объекта, его копия), не взяты в другую выборку, и ставит в выборку вариант.
        /// Прототип не проверяется - действие его не меняет.
        /// </summary>
        private async Task LockOriginalObjectsInCheckout(ITechObject prototypeTechnology, ITechObject variativeTechnology, TechCheckout checkout, IReadOnlyList<ITechObjectsLink> links, Dictionary<int, TechObjectTemplatedStates> templatedStates, VariativeTechnologyActionType actionType, CancellationToken cancellationToken)
        {
            // The objects to check are the parents of the links, plus the child when a Changed
            // object is restored.
            var objects = new List<ITechObject>();
            foreach (var link in links)
            {
                objects.Add(link.Object1);
                if (actionType == VariativeTechnologyActionType.RestoreObject && templatedStates.TryGetValue(link.Id, out var state) && state == TechObjectTemplatedStates.Changed)
                {
                    objects.Add(link.Object2);
                }
            }

            // The prototype is never checked. Any other object that belongs to a checkout other
            // than this one stops the action, and the first such object's checkout id goes into
            // the message.
            var lockedObject = objects.FirstOrDefault(item => item.Id != prototypeTechnology?.Id && item.CheckoutId != 0 && item.CheckoutId != checkout.Id);
            if (lockedObject != null)
            {
                throw new InvalidOperationException(string.Format(Resources.ObjectIsAlreadyLockedInCheckout, lockedObject.CheckoutId));
            }

            // Only the variant root is added to the checkout. The objects checked above are not
            // added.
            await checkout.AddObject(variativeTechnology.Id, cancellationToken);
        }

        /// <summary>
        /// Item1 - связь прототипа, которую представляет связь (или сама связь прототипа), Item2 -
        /// представитель этой связи в варианте, если он ведёт к копии объекта (объект изменён).
        /// </summary>
        private async Task<(ITechObjectsLink?, ITechObjectsLink?)> GetTechlonogiesActualLinksNotExternalObject(ITechObjectsLink link, ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            // Throws when the technology is not a variant.
            var prototype = await GetRequiredPrototype(variativeTechnology, cancellationToken);
            var originalIds = await GetOriginalLinksIds(new List<ITechObjectsLink> { link }, cancellationToken);
            if (originalIds.TryGetValue(link.Id, out var originalId))
            {
                var originalLink = await _Repository.ObjectsLinks.GetById(originalId, cancellationToken);
                return (originalLink, originalLink != null && originalLink.Object2.Id != link.Object2.Id ? link : null);
            }

            var variantLink = await FindVariantLink(prototype, variativeTechnology, link, cancellationToken);
            return (link, variantLink != null && variantLink.Object2.Id != link.Object2.Id ? variantLink : null);
        }

        /// <summary>
        /// Объект варианта, заменивший (копией) оригинальный объект; null, если объект в варианте
        /// общий с прототипом или исключён.
        /// </summary>
        private async Task<ITechObject?> FindActualChangedNotExternalObjectByOriginalObject(ITechObject originalObj, ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            var prototype = await GetRequiredPrototype(variativeTechnology, cancellationToken);
            // FindVariantObject gives the variant root for the prototype root, the object itself
            // when shared, and null when excluded.
            var variantObject = await FindVariantObject(prototype, variativeTechnology, originalObj, cancellationToken);
            // Only a different object, a copy, is returned. Both a shared object and a missing one
            // give null.
            return variantObject != null && variantObject.Id != originalObj.Id ? variantObject : null;
        }

        /// <summary>
        /// Объект, ставший в варианте снова оригинальным, общий с прототипом: связи под ним не несут
        /// вариативной информации.
        /// </summary>
        private async Task ClearVariativeDataOfChangedAndExcludedChildren(ITechObject prototypeTechnology, ITechObject obj, ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            if (prototypeTechnology == null || await IsVariantOwned(prototypeTechnology, variativeTechnology, obj, cancellationToken))
            {
                return;
            }

            await ClearOriginalLinksIds(await GetChildrenLinks(obj, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// То же для объекта связи прототипа, под которой восстановлен исключённый объект.
        /// </summary>
        private async Task ClearVariativeDataOfExcludedChildren(ITechObject prototypeTechnology, ITechObjectsLink link, int variativeTechnologyId, CancellationToken cancellationToken)
        {
            // An id that does not resolve leaves everything unchanged.
            var variativeTechnology = await _Repository.Objects.GetById(variativeTechnologyId, cancellationToken);
            if (variativeTechnology != null)
            {
                await ClearVariativeDataOfChangedAndExcludedChildren(prototypeTechnology, link.Object2, variativeTechnology, cancellationToken);
            }
        }

        /// <summary>
        /// Копирует применяемости связи с их значениями атрибутов на другую связь.
        /// </summary>
        private async Task CopyLinkEffectivity(ITechObjectsLink sourceLink, ITechObjectsLink targetLink, CancellationToken cancellationToken)
        {
            var effectivity = _Repository.LoodsmanClient.Effectivity;
            // Effectivities are read for the source link together with its parent version.
            var effectivities = await effectivity.GetLinkVersionEffectivitiesAsync(sourceLink.Id, sourceLink.Object1.Id, cancellationToken);
            // A link without effectivities needs no copying, and the attribute query is skipped.
            if (effectivities == null || effectivities.Count == 0)
            {
                return;
            }

            // All attribute values are read once and matched to each effectivity by EffId below.
            var values = await effectivity.GetLinkVersionEffectivityAttributeValuesAsync(sourceLink.Id, sourceLink.Object1.Id, cancellationToken);
            foreach (var item in effectivities)
            {
                // The new effectivity is tied to the target link and its parent, with the same
                // effectivity type. Its new id receives the copied values.
                var effId = await effectivity.AddLinkEffectivityAsync(new AddLinkEffectivityInputDto
                {
                    LinkId = targetLink.Id,
                    VersionId = targetLink.Object1.Id,
                    EffTypeId = item.EffTypeId,
                }, cancellationToken);
                // Example: source effectivity 7 has values for attributes 3 and 4. The new
                // effectivity, say 12, gets the same two values.
                foreach (var value in values.Where(value => value.EffId == item.EffId))
                {
                    await effectivity.SetLinkEffectivityAttributeValueAsync(new SetLinkEffectivityAttributeValueInputDto
                    {
                        EffId = effId,
                        AttrId = value.AttrId,
                        AttrValue = value.AttrValue,
                    }, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Включает копию связи в варианты изменений, в которые входила исходная связь; у другого
        /// родителя - в одноимённые варианты его групп изменений, создавая недостающие.
        /// </summary>
        private async Task RestoreChangeVariants(ITechObject changedParent, ITechObjectsLink sourceLink, ITechObjectsLink copiedLink, CancellationToken cancellationToken)
        {
            // Memberships of the source link in change variants. With none, nothing is copied.
            var memberships = await _Repository.LoodsmanClient.ObjectConfiguration.GetVariantsForLinkAsync(sourceLink.Id, cancellationToken);
            if (memberships == null || memberships.Count == 0)
            {
                return;
            }

            // When the copy sits under the same parent as the source, it joins the same change
            // variants by id. Neither variant list is loaded and both stay null.
            var sourceVariants = changedParent.Id == sourceLink.Object1.Id ? null : await _Repository.ObjectsConfigurations.GetChangeVariants(sourceLink.Object1, cancellationToken);
            // Under a different parent, the parent's own change variants are loaded for matching
            // by group and variant name.
            var targetVariants = sourceVariants == null ? null : (await _Repository.ObjectsConfigurations.GetChangeVariants(changedParent, cancellationToken)).ToList();
            foreach (var membership in memberships)
            {
                var variantId = membership.VarianId;
                if (targetVariants != null)
                {
                    // The match requires both the same group name and the same variant name.
                    var target = targetVariants.FirstOrDefault(item => item.GroupChangeName == membership.GroupName && item.VariantName == membership.VariantName);
                    if (target == null)
                    {
                        var source = sourceVariants.FirstOrDefault(item => item.VariantId == membership.VarianId);
                        // An existing group with that name is reused. Otherwise a group is created
                        // with the source group's type, or the type's default value when the
                        // source variant is not found.
                        var groupId = targetVariants.FirstOrDefault(item => item.GroupChangeName == membership.GroupName)?.ChangeGroupId
                            ?? await _Repository.ObjectsConfigurations.AddChangeGroup(changedParent.Id, source?.GroupChangeType ?? default, membership.GroupName, cancellationToken);
                        // The new variant copies the source's IsBasic flag, and is false when the
                        // source variant is not found.
                        variantId = await _Repository.ObjectsConfigurations.AddChangeVariant(groupId, membership.VariantName, source?.IsBasic ?? false, cancellationToken);
                        // The list is reloaded so that later memberships naming the same group or
                        // variant find what was just created instead of creating it again.
                        targetVariants = (await _Repository.ObjectsConfigurations.GetChangeVariants(changedParent, cancellationToken)).ToList();
                    }
                    else
                    {
                        variantId = target.VariantId;
                    }
                }

                // The copy joins the matched, created or original change variant.
                await _Repository.LoodsmanClient.ObjectConfiguration.AddMemberToChangeVariantAsync(new AddMemberToChangeVariantInputDto
                {
                    ChangeVariantId = variantId,
                    LinkId = copiedLink.Id,
                }, cancellationToken);
            }
        }

        /// <summary>
        /// Восстанавливает исключённую связь прототипа под объектом варианта, представляющим её
        /// родителя; если исключён и родитель, сперва восстанавливается он (с ним возвращается и связь).
        /// </summary>
        private async Task<ITechObjectsLink?> RestoreExcludedObjectIfParentExclude(ITechObject prototypeTechnology, ITechObject variativeTechnology, ITechObjectsLink link, TechCheckout checkout, CancellationToken cancellationToken)
        {
            var originalLink = (await GetTechlonogiesActualLinksNotExternalObject(link, variativeTechnology, cancellationToken)).Item1 ?? link;
            var parent = await FindVariantObject(prototypeTechnology, variativeTechnology, originalLink.Object1, cancellationToken);
            // A null parent means the parent is excluded as well. It is restored first, from its
            // own prototype link.
            if (parent == null)
            {
                // The last link on the prototype path is the one into the parent. Without a path
                // there is nothing to restore, and the result is null.
                var parentLink = (await FindPathFromRoot(prototypeTechnology.Id, originalLink.Object1, cancellationToken))?.LastOrDefault();
                if (parentLink == null)
                {
                    return null;
                }

                // Restoring the parent links the original parent object itself, shared, under its
                // variant parent. Its child links, this one included, then show through it.
                await RestoreExcludedObjectIfParentExclude(prototypeTechnology, variativeTechnology, parentLink, checkout, cancellationToken);
                // After the parent's restore, the link is found again through the variant. In the
                // usual case the walk reaches the shared parent and returns the prototype link.
                return await FindVariantLink(prototypeTechnology, variativeTechnology, originalLink, cancellationToken);
            }

            // A shared parent already shows the prototype link, so it is returned without creating
            // anything.
            if (parent.Id == originalLink.Object1.Id)
            {
                return originalLink;
            }

            // The parent copy is about to get a new link, so it must not belong to another
            // checkout.
            if (parent.CheckoutId != 0 && parent.CheckoutId != checkout.Id)
            {
                throw new InvalidOperationException(string.Format(Resources.ObjectIsAlreadyLockedInCheckout, parent.CheckoutId));
            }

            // The new link runs from the parent copy to the original child object, so the restored
            // object is the prototype's object itself and stays shared.
            var restored = await CreateCopy(originalLink, parent, originalLink.Object2, cancellationToken);
            if (restored.ObjectsTypesLink.IsOrdered && originalLink.Order.HasValue)
            {
                await restored.ChangeOrder(originalLink.Order, cancellationToken);
            }

            await CopyLinkEffectivity(originalLink, restored, cancellationToken);
            await SetObjectsLinkVariativeData(restored, new TechObjectsLinkVariativeData(new TechObjectsLinkVariativeDataDto { OriginalLinkId = originalLink.Id }), cancellationToken);
            await RestoreChangeVariants(parent, originalLink, restored, cancellationToken);
            return restored;
        }

        /// <summary>
        /// Записывает идентификатор оригинальной связи в атрибут связи константы PROTOTYPE_ORIGINAL_LINK_ATTR.
        /// </summary>
        private async Task SetObjectsLinkVariativeData(ITechObjectsLink link, TechObjectsLinkVariativeData data, CancellationToken cancellationToken)
        {
            // The attribute constant is required, and the link must have an attribute of that
            // name, otherwise the method throws.
            var attributeName = GetRequiredConstantValue(PrototypeOriginalLinkAttributeConstant);
            var attribute = await link.Attributes.GetByName(attributeName, cancellationToken)
                ?? throw new TechDataRepositoryException(string.Format(Resources.LinkAttributeNotFound, attributeName));
            // An integer attribute gets the number and any other type gets its decimal text, for
            // example "42". GetOriginalLinksIds parses the display value, so both forms read back
            // the same.
            ComplexValue value = attribute.ObjectsTypesLinkAttribute.AttributeType.ValueType == ComplexValueType.Integer
                ? new IntegerValue { Value = data.OriginalLinkId }
                : new StringValue { Value = data.OriginalLinkId.ToString() };
            await attribute.SetValue(value, cancellationToken);
        }

        /// <summary>
        /// Создаёт связь от родителя к объекту по образцу связи (с её атрибутами).
        /// </summary>
        private async Task<ITechObjectsLink> CreateCopy(ITechObjectsLink copyLink, ITechObject parent, ITechObject child, CancellationToken cancellationToken)
        {
            // Every link copy made in this class passes through here and raises a creation event.
            var link = await _Repository.ObjectsLinks.CreateCopy(copyLink, parent, child, cancellationToken);
            NotifyLinkCreated(link);
            return link;
        }

        #endregion

        #region Вариативная информация и обход вариантов

        private string? GetConstantValue(string name)
        {
            // A missing constant and one with an empty value are both turned into null, so callers
            // need only a single check.
            var value = _Repository.Model.Constants.GetByName(name)?.Value;
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private string GetRequiredConstantValue(string name)
        {
            // The exception names the missing constant.
            return GetConstantValue(name) ?? throw new TechConstantException(string.Format(Vertical.Resources.NotFoundGlobalConstant, name));
        }

        private ITechLinkType GetLinkType(string name)
        {
            // An unknown link type name throws instead of returning null.
            return _Repository.Model.LinksTypes.GetByName(name) ?? throw new TechDataRepositoryException(Resources.NotFoundTypeLink);
        }

        private async Task<ITechObject> GetRequiredPrototype(ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            // Used by every operation that is valid only inside a variant.
            return await FindPrototype(variativeTechnology, cancellationToken) ?? throw new InvalidOperationException(Resources.TechnologyIsNotVariative);
        }

        /// <summary>
        /// Прототип варианта (последняя версия, если их несколько) или null.
        /// </summary>
        private async Task<ITechObject?> FindPrototype(ITechObject variativeTechnology, CancellationToken cancellationToken)
        {
            // Without the constant, no technology has a prototype.
            var linkTypeName = GetConstantValue(PrototypeVariativeLinkTypeConstant);
            if (variativeTechnology == null || string.IsNullOrEmpty(linkTypeName))
            {
                return null;
            }

            var links = await variativeTechnology.Links.Find(linkTypeName, TechObjectsTypesLinkDirection.Unknown, cancellationToken);
            // Among links where the technology is the child end, the parent with the highest id
            // wins. With no such link, MaxBy over reference types gives null.
            return links.Where(item => item.Object2.Id == variativeTechnology.Id).Select(item => item.Object1).MaxBy(item => item.Id);
        }

        /// <summary>
        /// Прототипы, в состав которых входит объект (поиск вверх по родителям).
        /// </summary>
        private async Task<List<ITechObject>> FindPrototypesAbove(ITechObject obj, CancellationToken cancellationToken)
        {
            var result = new List<ITechObject>();
            // Visited ids are marked when queued, so an ancestor reached through two parents or a
            // cycle is processed once.
            var visited = new HashSet<int> { obj.Id };
            var queue = new Queue<ITechObject>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                // The starting object itself counts when it is a prototype. A prototype ends its
                // branch: its own parents are not searched.
                if (await GetTechnologyTemplatedType(current, cancellationToken) == TechTemplatedType.Prototype)
                {
                    result.Add(current);
                    continue;
                }

                // Every parent link is followed, so all upward branches are explored breadth
                // first.
                foreach (var link in await GetParentsLinks(current, cancellationToken))
                {
                    if (visited.Add(link.Object1.Id))
                    {
                        queue.Enqueue(link.Object1);
                    }
                }
            }

            return result;
        }

        private async Task<IReadOnlyList<ITechObjectsLink>> GetChildrenLinks(ITechObject obj, CancellationToken cancellationToken)
        {
            // Both directions are fetched, and the link's parent end decides which links are
            // children.
            return (await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Unknown, cancellationToken)).Where(item => item.Object1.Id == obj.Id).ToList();
        }

        private async Task<IReadOnlyList<ITechObjectsLink>> GetParentsLinks(ITechObject obj, CancellationToken cancellationToken)
        {
            // The same fetch as for children, kept when the object is the link's child end.
            return (await obj.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Unknown, cancellationToken)).Where(item => item.Object2.Id == obj.Id).ToList();
        }

        /// <summary>
        /// Идентификаторы оригинальных связей по идентификаторам связей (только у связей, где они записаны).
        /// </summary>
        private async Task<Dictionary<int, int>> GetOriginalLinksIds(IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken)
        {
            var result = new Dictionary<int, int>();
            // A missing constant or attribute type means no link can carry an id, so the result is
            // empty.
            var attributeName = GetConstantValue(PrototypeOriginalLinkAttributeConstant);
            var attributeType = string.IsNullOrEmpty(attributeName) ? null : _Repository.Model.AttributesTypes.GetByName(attributeName);
            if (attributeType == null || links.Count == 0)
            {
                return result;
            }

            // All values come from one batch call for the whole list.
            foreach (var value in await _Repository.BatchOperations.GetLinksAttributesValues(links, attributeType, cancellationToken))
            {
                // Only a positive integer counts. Example: "17" maps to 17, while "" or "0" leave
                // the link out, and such a link reads as recording nothing.
                if (value?.Link != null && int.TryParse(value.DisplayValue, out var originalId) && originalId > 0)
                {
                    result[value.Link.Id] = originalId;
                }
            }

            return result;
        }

        private async Task ClearOriginalLinksIds(IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken)
        {
            // When the constant is missing, this returns nothing, so the loop below never looks up
            // a null name.
            var originalIds = await GetOriginalLinksIds(links, cancellationToken);
            var attributeName = GetConstantValue(PrototypeOriginalLinkAttributeConstant);
            // Only links that actually record an id are touched.
            foreach (var link in links.Where(item => originalIds.ContainsKey(item.Id)))
            {
                var attribute = await link.Attributes.GetByName(attributeName, cancellationToken);
                if (attribute != null)
                {
                    await attribute.ClearValue(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Объект принадлежит варианту: корень варианта или объект вне состава прототипа.
        /// </summary>
        private async Task<bool> IsVariantOwned(ITechObject prototype, ITechObject variant, ITechObject obj, CancellationToken cancellationToken)
        {
            // The variant root is always the variant's own.
            if (obj.Id == variant.Id)
            {
                return true;
            }

            // The prototype root is never the variant's own.
            if (obj.Id == prototype.Id)
            {
                return false;
            }

            var variativeLinkTypeName = GetConstantValue(PrototypeVariativeLinkTypeConstant);
            // The PLM searches a path to the object within the prototype's context.
            var path = await _Repository.LoodsmanClient.ObjectInfo.FindPathAsync(new FindPathInputDto
            {
                Context = prototype.Id.ToString(),
                IdVersion = obj.Id,
            }, cancellationToken);
            // No path means the object lies outside the prototype's composition, which makes it
            // the variant's. A path running through a prototype–variant link reaches the object
            // only through a variant, so it counts as owned too.
            return path == null || path.Count == 0 || path.Any(item => item.LinkType == variativeLinkTypeName);
        }

        /// <summary>
        /// Путь связей от корня до объекта (пустой для самого корня), не проходящий через связи
        /// прототипа с вариантами; null, если пути нет.
        /// </summary>
        private async Task<IReadOnlyList<ITechObjectsLink>?> FindPathFromRoot(int rootId, ITechObject obj, CancellationToken cancellationToken)
        {
            if (obj.Id == rootId)
            {
                // The empty list for the root itself is distinct from null, which means no path.
                // Callers rely on that difference.
                return new List<ITechObjectsLink>();
            }

            var variativeLinkTypeName = GetConstantValue(PrototypeVariativeLinkTypeConstant);
            // Every link path between the two objects is fetched, and the first acceptable one is
            // used.
            var paths = await _Repository.ObjectsLinks.FindAllLinksPaths(rootId, obj.Id, cancellationToken);
            // A path that crosses a prototype–variant link would lead through another technology,
            // so it is skipped. Callers take the last link as the one into the object.
            return paths?.FirstOrDefault(path => path.Count > 0 && path.All(item => item.ObjectsTypesLink.LinkType.Name != variativeLinkTypeName));
        }

        /// <summary>
        /// Связь ребёнка объекта, представляющая оригинальную связь (по записанному идентификатору,
        /// иначе - к тому же объекту тем же типом, если записан идентификатор другой версии связи).
        /// </summary>
        private async Task<ITechObjectsLink?> FindChildLinkByOriginal(ITechObject parent, ITechObjectsLink originalLink, CancellationToken cancellationToken)
        {
            var links = await GetChildrenLinks(parent, cancellationToken);
            var originalIds = await GetOriginalLinksIds(links, cancellationToken);
            // An exact match on the recorded id wins.
            return links.FirstOrDefault(item => originalIds.TryGetValue(item.Id, out var originalId) && originalId == originalLink.Id)
                ?? links.FirstOrDefault(item => originalIds.ContainsKey(item.Id) && item.Object2.Id == originalLink.Object2.Id
                    && item.ObjectsTypesLink.LinkType.Id == originalLink.ObjectsTypesLink.LinkType.Id);
        }

        /// <summary>
        /// Связь варианта, представляющая связь прототипа (сама связь, если её родитель в варианте
        /// общий с прототипом); null, если она в варианте исключена или не из прототипа.
        /// </summary>
        private async Task<ITechObjectsLink?> FindVariantLink(ITechObject prototype, ITechObject variant, ITechObjectsLink originalLink, CancellationToken cancellationToken)
        {
            // The path runs to the link's parent. When the parent cannot be reached from the
            // prototype root, the link is not the prototype's.
            var path = await FindPathFromRoot(prototype.Id, originalLink.Object1, cancellationToken);
            return path == null ? null : await WalkVariantLink(variant, path, originalLink, cancellationToken);
        }

        /// <summary>
        /// Спускается от корня варианта по представителям связей пути прототипа к связи.
        /// </summary>
        private async Task<ITechObjectsLink?> WalkVariantLink(ITechObject variant, IReadOnlyList<ITechObjectsLink> path, ITechObjectsLink originalLink, CancellationToken cancellationToken)
        {
            // The walk starts at the variant root, which stands in for the prototype root.
            ITechObject current = variant;
            ITechObjectsLink? found = null;
            // The path steps come first, and the link itself is the last step.
            foreach (var step in path.Append(originalLink))
            {
                // С общего с прототипом объекта остаток пути в варианте тот же.
                if (current.Id == step.Object1.Id)
                {
                    return originalLink;
                }

                found = await FindChildLinkByOriginal(current, step, cancellationToken);
                if (found == null)
                {
                    return null;
                }

                current = found.Object2;
            }

            return found;
        }

        /// <summary>
        /// Объект варианта, представляющий объект прототипа (корень варианта для корня прототипа,
        /// сам объект, если он общий); null, если он исключён или не из прототипа.
        /// </summary>
        private async Task<ITechObject?> FindVariantObject(ITechObject prototype, ITechObject variant, ITechObject originalObj, CancellationToken cancellationToken)
        {
            if (originalObj.Id == prototype.Id)
            {
                // The variant root stands in for the prototype root without any search.
                return variant;
            }

            var path = await FindPathFromRoot(prototype.Id, originalObj, cancellationToken);
            return path == null ? null : (await WalkVariantLink(variant, path.Take(path.Count - 1).ToList(), path[^1], cancellationToken))?.Object2;
        }

        /// <summary>
        /// Представители связи прототипа в его вариантах, принадлежащие вариантам (не сама связь).
        /// </summary>
        private async Task<List<ITechObjectsLink>> GetVariativeLinks(ITechObject prototype, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            var result = new List<ITechObjectsLink>();
            // One path serves every variant, because it depends only on the prototype.
            var path = await FindPathFromRoot(prototype.Id, link.Object1, cancellationToken);
            if (path == null)
            {
                return result;
            }

            foreach (var variant in await GetVariativeTechnologies(prototype, cancellationToken))
            {
                var variantLink = await WalkVariantLink(variant, path, link, cancellationToken);
                if (variantLink != null && variantLink.Id != link.Id)
                {
                    result.Add(variantLink);
                }
            }

            return result;
        }

        /// <summary>
        /// Создаёт под объектом варианта представителя связи прототипа.
        /// </summary>
        private async Task<ITechObjectsLink> CreateVariativeLink(ITechObjectsLink originalLink, ITechObject parent, CancellationToken cancellationToken)
        {
            var link = await CreateCopy(originalLink, parent, originalLink.Object2, cancellationToken);
            // The order number is copied only for ordered link types when the original has one.
            if (link.ObjectsTypesLink.IsOrdered && originalLink.Order.HasValue)
            {
                await link.ChangeOrder(originalLink.Order, cancellationToken);
            }

            await SetObjectsLinkVariativeData(link, new TechObjectsLinkVariativeData(new TechObjectsLinkVariativeDataDto { OriginalLinkId = originalLink.Id }), cancellationToken);
            return link;
        }

        /// <summary>
        /// Создаёт представителей новой связи прототипа в вариантах, где её родитель представлен своим
        /// объектом (под общим родителем связь видна и так, под исключённым - не нужна).
        /// </summary>
        private async Task<List<ITechObjectsLink>> CreateVariativeLinks(ITechObject prototype, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            var result = new List<ITechObjectsLink>();
            foreach (var variant in await GetVariativeTechnologies(prototype, cancellationToken))
            {
                var parent = await FindVariantObject(prototype, variant, link.Object1, cancellationToken);
                if (parent != null && parent.Id != link.Object1.Id)
                {
                    result.Add(await CreateVariativeLink(link, parent, cancellationToken));
                }
            }

            return result;
        }

        /// <summary>
        /// Удаляет представителя связи прототипа: с копией объекта, если тот изменён, иначе только связь.
        /// </summary>
        private async Task DeleteVariativeLink(ITechObjectsLink variantLink, ITechObjectsLink originalLink, CancellationToken cancellationToken)
        {
            if (variantLink.Object2.Id != originalLink.Object2.Id)
            {
                await _Repository.Objects.Delete(variantLink, true, cancellationToken);
            }
            else
            {
                await _Repository.ObjectsLinks.DeleteById(variantLink.Id, cancellationToken);
            }

            Notify(ServerMessageType.LinkDeleted, variantLink.ToDto());
        }

        /// <summary>
        /// Связь, принадлежащая варианту, для связи его состава: сама связь, если её родитель
        /// принадлежит варианту, иначе родитель сперва заменяется в варианте копией.
        /// </summary>
        private async Task<(ITechObjectsLink, List<ITechObjectsLink>)> GetOwnedLink(ITechObject prototype, ITechObject variant, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            // When the parent already belongs to the variant, the link is its own and nothing is
            // created.
            if (await IsVariantOwned(prototype, variant, link.Object1, cancellationToken))
            {
                return (link, new List<ITechObjectsLink>());
            }

            // The path from the variant root ends with the link into the shared parent, which is
            // the link to replace.
            var parentLink = (await FindPathFromRoot(variant.Id, link.Object1, cancellationToken))?.LastOrDefault()
                ?? throw new InvalidOperationException(Resources.NotFoundLinkBetweenObjectAndParentObject);
            // ChangeLink calls back into this method for that parent link, so the recursion climbs
            // until it meets an owned ancestor. Each level appends its copy link, so the list runs
            // top down.
            var created = await ChangeLink(prototype, variant, parentLink, cancellationToken);
            var ownedLink = await FindChildLinkByOriginal(created[^1].Object2, link, cancellationToken)
                ?? throw new InvalidOperationException(Resources.NotFoundLinkBetweenObjectAndParentObject);
            return (ownedLink, created);
        }

        /// <summary>
        /// Объект, принадлежащий варианту, для объекта его состава (общий с прототипом заменяется копией).
        /// </summary>
        private async Task<ITechObject> GetOwnedObject(ITechObject prototype, ITechObject variant, ITechObject obj, CancellationToken cancellationToken)
        {
            // An owned object is returned unchanged, with no copying.
            if (await IsVariantOwned(prototype, variant, obj, cancellationToken))
            {
                return obj;
            }

            var objLink = (await FindPathFromRoot(variant.Id, obj, cancellationToken))?.LastOrDefault()
                ?? throw new InvalidOperationException(Resources.NotFoundLinkBetweenObjectAndParentObject);
            // The last created link ends at the copy that now stands in for the object in the
            // variant.
            return (await ChangeLink(prototype, variant, objLink, cancellationToken))[^1].Object2;
        }

        /// <summary>
        /// Заменяет в варианте оригинальный объект связи копией: копия связывается с родителем
        /// (с порядком, применяемостью и вариантами изменений связи) и с детьми оригинала, которые
        /// остаются общими; прежняя связь удаляется. Возвращает созданные связи.
        /// </summary>
        private async Task<List<ITechObjectsLink>> ChangeLink(ITechObject prototype, ITechObject variant, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            // A shared parent is copied first, so the link being replaced belongs to the variant.
            var (ownedLink, created) = await GetOwnedLink(prototype, variant, link, cancellationToken);
            var originalIds = await GetOriginalLinksIds(new List<ITechObjectsLink> { ownedLink }, cancellationToken);
            if (!originalIds.TryGetValue(ownedLink.Id, out var originalId)
                || (await _Repository.ObjectsLinks.GetById(originalId, cancellationToken))?.Object2.Id != ownedLink.Object2.Id)
            {
                throw new InvalidOperationException(Resources.ObjectCantBeChangedInVariativeTechnology);
            }

            var copy = await _Repository.Objects.CreateCopy(ownedLink.Object1, ownedLink, false, cancellationToken);
            if (copy.Object == null || copy.Link == null)
            {
                // When the copy fails, the first description from the copy result becomes the
                // message, with a general message as fallback.
                throw new InvalidOperationException(copy.Descriptions.FirstOrDefault() ?? Resources.FailedToExecuteCreateCopyMethod);
            }

            NotifyLinkCreated(copy.Link);
            await SetObjectsLinkVariativeData(copy.Link, new TechObjectsLinkVariativeData(new TechObjectsLinkVariativeDataDto { OriginalLinkId = originalId }), cancellationToken);
            if (copy.Link.ObjectsTypesLink.IsOrdered && ownedLink.Order.HasValue)
            {
                await copy.Link.ChangeOrder(ownedLink.Order, cancellationToken);
            }

            // Effectivity and change variant memberships move to the copy's link, so
            // configurations that included the object keep including its copy.
            await CopyLinkEffectivity(ownedLink, copy.Link, cancellationToken);
            await RestoreChangeVariants(ownedLink.Object1, ownedLink, copy.Link, cancellationToken);
            foreach (var childLink in await GetChildrenLinks(ownedLink.Object2, cancellationToken))
            {
                await CreateVariativeLink(childLink, copy.Object, cancellationToken);
            }

            await _Repository.ObjectsLinks.DeleteById(ownedLink.Id, cancellationToken);
            Notify(ServerMessageType.LinkDeleted, ownedLink.ToDto());
            // The copy's link is appended last, which GetOwnedLink and GetOwnedObject rely on when
            // they read created[^1].
            created.Add(copy.Link);
            return created;
        }

        /// <summary>
        /// Ставит в выборку контекста (если она есть) объекты, которые меняет действие над связью варианта.
        /// </summary>
        private async Task LockInContextCheckout(ITechObject prototype, ITechObject variant, ITechObjectsLink link, VariativeTechnologyActionType actionType, CancellationToken cancellationToken)
        {
            // Without a context checkout no lock is taken and the action proceeds.
            if (_Repository.Context.CheckoutId == 0)
            {
                return;
            }

            var checkout = await _Repository.Checkouts.GetById(_Repository.Context.CheckoutId, cancellationToken: cancellationToken);
            // A context checkout id that does not resolve is passed over silently.
            if (checkout != null)
            {
                var states = await GetObjectsTemplatedStates(variant, new List<ITechObjectsLink> { link }, cancellationToken);
                await LockOriginalObjectsInCheckout(prototype, variant, checkout, [link], states, actionType, cancellationToken);
            }
        }

        /// <summary>
        /// Связь по образцу в технологии; в прототипе - также во всех вариантах, где родитель
        /// представлен своим объектом, в варианте - под объектом варианта.
        /// </summary>
        private async Task<TechObjectsLinkTemplatedCreationResult> CreateLinkFromCopy(ITechObject technology, ITechObject object1, ITechObject object2, ITechObjectsLink copyLink, CancellationToken cancellationToken)
        {
            var templatedType = await GetTechnologyTemplatedType(technology, cancellationToken);
            // In a variant the link goes under the variant's own object, copying a shared parent
            // first.
            var owner = templatedType == TechTemplatedType.Variant
                ? await GetOwnedObject(await GetRequiredPrototype(technology, cancellationToken), technology, object1, cancellationToken)
                : object1;
            // The link is a copy of the sample between the chosen owner and object2.
            var link = await CreateCopy(copyLink, owner, object2, cancellationToken);
            return new TechObjectsLinkTemplatedCreationResult
            {
                Link = link,
                VariativeLinks = templatedType == TechTemplatedType.Prototype ? await CreateVariativeLinks(technology, link, cancellationToken) : new List<ITechObjectsLink>(),
            };
        }

        /// <summary>
        /// Версия корня прототипа и/или его вариантов; варианты переводятся на новую версию прототипа.
        /// </summary>
        private async Task<VariativeVersionCreationResult> CreatePrototypeVersion(ITechObject prototype, IReadOnlyList<ITechObjectsLink>? links, int versionSegmentIndexToIncrease, RootVariativeVersionCreationType creationType, CancellationToken cancellationToken)
        {
            // Until a new version exists, the prototype and the target are the original root.
            var result = new VariativeVersionCreationResult { Prototype = prototype, TargetObject = prototype };
            // The variants are listed before versioning, from the original prototype.
            var variants = await GetVariativeTechnologies(prototype, cancellationToken);
            if (creationType.HasFlag(RootVariativeVersionCreationType.PrototypeVersion))
            {
                // Новая версия получает связи прежней, и связи с вариантами тоже.
                var created = await _Repository.Objects.CreateVersion(prototype, links, versionSegmentIndexToIncrease, cancellationToken);
                // Later steps use result.Prototype, so when a version is made variants are
                // relinked and remapped against the new version.
                result.Prototype = created.TargetObject;
                result.TargetObject = created.TargetObject;
                result.InitialObject = created.InitialObject;
                result.Links = created.Links;
            }

            foreach (var variant in variants)
            {
                try
                {
                    var target = variant;
                    // With variant versions, each variant gets a new version, and the prototype
                    // link is moved to it or created for it.
                    if (creationType.HasFlag(RootVariativeVersionCreationType.VariantsVersions))
                    {
                        target = (await _Repository.Objects.CreateVersion(variant, null, versionSegmentIndexToIncrease, cancellationToken)).TargetObject;
                        await MoveVariantLink(result.Prototype, variant, target, cancellationToken);
                    }

                    if (result.Prototype.Id != prototype.Id)
                    {
                        await RemapVariantLinks(prototype, result.Prototype, target, cancellationToken);
                    }

                    // A variant counts as created only when a new version of it exists. Remapping
                    // alone counts as skipped.
                    if (target.Id != variant.Id)
                    {
                        result.CreatedVariants.Add(target);
                    }
                    else
                    {
                        result.SkippedObjects.Add(variant);
                    }
                }
                catch (Exception)
                {
                    // A failure in one variant is recorded and the others still run. Versions
                    // already made stay.
                    result.FailedObjects.Add(variant);
                }
            }

            return result;
        }

        /// <summary>
        /// Переводит связь прототипа с вариантом на новую версию варианта (или создаёт её).
        /// </summary>
        private async Task MoveVariantLink(ITechObject prototype, ITechObject variant, ITechObject newVariant, CancellationToken cancellationToken)
        {
            var linkTypeName = GetRequiredConstantValue(PrototypeVariativeLinkTypeConstant);
            // Looks for the link from this prototype to the old variant version.
            var link = (await prototype.Links.Find(linkTypeName, TechObjectsTypesLinkDirection.Unknown, cancellationToken))
                .FirstOrDefault(item => item.Object1.Id == prototype.Id && item.Object2.Id == variant.Id);
            if (link != null)
            {
                // An existing link is moved to the new version, keeping it a single link.
                await _Repository.LoodsmanClient.EditObject.MoveLinkToVersionAsync(new MoveLinkToVersionDto { LinkId = link.Id, VersionId = newVariant.Id }, cancellationToken);
            }
            else
            {
                // With no existing link, a new one is created so that the new version is still
                // recognised as a variant.
                NotifyLinkCreated(await prototype.Links.Create(newVariant, GetLinkType(linkTypeName), cancellationToken));
            }
        }

        /// <summary>
        /// Связи корня варианта, представлявшие связи прежней версии прототипа, переводятся на
        /// связи новой версии к тем же объектам тем же типом.
        /// </summary>
        private async Task RemapVariantLinks(ITechObject oldPrototype, ITechObject newPrototype, ITechObject variant, CancellationToken cancellationToken)
        {
            // Old root links are keyed by id, so a recorded id can be resolved to its old link.
            var oldLinks = (await GetChildrenLinks(oldPrototype, cancellationToken)).ToDictionary(item => item.Id);
            var newLinks = (await GetChildrenLinks(newPrototype, cancellationToken)).ToList();
            var variantLinks = await GetChildrenLinks(variant, cancellationToken);
            foreach (var (linkId, originalId) in await GetOriginalLinksIds(variantLinks, cancellationToken))
            {
                // A recorded id that is not a root link of the old prototype is left as it is.
                if (!oldLinks.TryGetValue(originalId, out var oldLink))
                {
                    continue;
                }

                // The match uses the same child object and link type as the old link.
                var newLink = newLinks.FirstOrDefault(item => item.Object2.Id == oldLink.Object2.Id && item.ObjectsTypesLink.LinkType.Id == oldLink.ObjectsTypesLink.LinkType.Id);
                if (newLink != null)
                {
                    newLinks.Remove(newLink);
                    await SetObjectsLinkVariativeData(variantLinks.First(item => item.Id == linkId), new TechObjectsLinkVariativeData(new TechObjectsLinkVariativeDataDto { OriginalLinkId = newLink.Id }), cancellationToken);
                }
            }
        }

        /// <summary>
        /// Версия в варианте: для корня - новая версия варианта, связанная с прототипом; для объекта -
        /// версия на связи, принадлежащей варианту (общий объект так становится изменённым), с
        /// детьми, представляющими связи прежнего объекта.
        /// </summary>
        private async Task<VariativeVersionCreationResult> CreateVersionInVariant(ITechObject prototype, ITechObject variant, ITechObject obj, IReadOnlyList<ITechObjectsLink>? links, int versionSegmentIndexToIncrease, CancellationToken cancellationToken)
        {
            if (obj.Id == variant.Id)
            {
                // A version of the variant root is made from the given links.
                var createdVariant = await _Repository.Objects.CreateVersion(variant, links, versionSegmentIndexToIncrease, cancellationToken);
                // The prototype link is moved onto the new variant version, so it remains a
                // variant.
                await MoveVariantLink(prototype, variant, createdVariant.TargetObject, cancellationToken);
                return new VariativeVersionCreationResult
                {
                    Prototype = prototype,
                    TargetObject = createdVariant.TargetObject,
                    InitialObject = createdVariant.InitialObject,
                    Links = createdVariant.Links,
                    CreatedVariants = new List<ITechObject> { createdVariant.TargetObject },
                };
            }

            // The link into the object comes from the given links first, then from the variant
            // path. Without either the method throws.
            var objLink = links?.FirstOrDefault(item => item.Object2.Id == obj.Id)
                ?? (await FindPathFromRoot(variant.Id, obj, cancellationToken))?.LastOrDefault()
                ?? throw new InvalidOperationException(Resources.NotFoundLinkBetweenObjectAndParentObject);
            // A shared parent is copied first, so the version hangs on a link the variant owns and
            // the prototype is not touched.
            var (ownedLink, _) = await GetOwnedLink(prototype, variant, objLink, cancellationToken);
            // This is read after the parent was made owned. A shared object's child links are the
            // prototype's own links, so each of them is its own original.
            var wasShared = !await IsVariantOwned(prototype, variant, obj, cancellationToken);
            var sourceLinks = await GetChildrenLinks(obj, cancellationToken);
            // Example: a shared object whose child link 40 goes to X maps 40→40. An owned object's
            // children map to the ids they record.
            var sourceIds = wasShared ? sourceLinks.ToDictionary(item => item.Id, item => item.Id) : await GetOriginalLinksIds(sourceLinks, cancellationToken);

            // The version is created on the owned link, which replaces a shared object with its
            // new version in this variant only.
            var created = await _Repository.Objects.CreateVersion(obj, new List<ITechObjectsLink> { ownedLink }, versionSegmentIndexToIncrease, cancellationToken);
            var targetLinks = await GetChildrenLinks(created.TargetObject, cancellationToken);
            var targetIds = await GetOriginalLinksIds(targetLinks, cancellationToken);
            // Only source links with a known original can pass an id on to the new version.
            var unmatched = sourceLinks.Where(item => sourceIds.ContainsKey(item.Id)).ToList();
            // Only new child links that record nothing are filled. Links the version already
            // carries ids for keep them.
            foreach (var targetLink in targetLinks.Where(item => !targetIds.ContainsKey(item.Id)))
            {
                // A new link matches a source link with the same child object and link type.
                // Removing the match keeps one source from being used twice.
                var sourceLink = unmatched.FirstOrDefault(item => item.Object2.Id == targetLink.Object2.Id && item.ObjectsTypesLink.LinkType.Id == targetLink.ObjectsTypesLink.LinkType.Id);
                if (sourceLink != null)
                {
                    unmatched.Remove(sourceLink);
                    // Example: source link 40 records 40 and new link 55 also goes to X with the
                    // same type, so 55 records 40 and reads Original.
                    await SetObjectsLinkVariativeData(targetLink, new TechObjectsLinkVariativeData(new TechObjectsLinkVariativeDataDto { OriginalLinkId = sourceIds[sourceLink.Id] }), cancellationToken);
                }
            }

            return new VariativeVersionCreationResult
            {
                Prototype = prototype,
                TargetObject = created.TargetObject,
                InitialObject = created.InitialObject,
                Links = created.Links,
            };
        }

        private void NotifyLinkCreated(ITechObjectsLink link)
        {
            // Sends the link's DTO as a link-created event.
            Notify(ServerMessageType.LinkCreated, link.ToDto());
        }

        private void Notify(ServerMessageType type, object data)
        {
            // Every event carries the context checkout id as it stands, together with the type and
            // the data.
            _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(_Repository.Context.CheckoutId, type, data)));
        }

        #endregion
    }
}
