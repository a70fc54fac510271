/*
 * Restores a link that a variative technology has excluded by rebuilding it under the current
 * changed parent objects, and returns the rebuilt link. The method gets a checkout and locks the
 * original objects first. It then finds the actual original link and, if there is one, the changed
 * parent link, and collects the parent objects that should each receive a copy. Each copy gets the
 * original's effectivity, order and variative data. Change variants are then moved from replaced
 * parent links onto the copies, and variative data of affected children is cleared. Failures
 * surface as InvalidOperationException with resource messages.
 */
using Welletec.ComplexValues;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Polynom;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core.Loodsman
{
    internal partial class TechTemplateManager : ITechTemplateManager
    {
        /// <summary>
        /// Returns the first copy created, or a link returned by
        /// RestoreExcludedObjectIfParentExclude when a matching prototype-path link is itself
        /// excluded in this variant.
        /// </summary>
        public async Task<ITechObjectsLink> MakeActualVersionForExcludedObject(ITechTechnology prototypeTechnology, ITechTechnology variativeTechnology, ITechObjectsLink link, TechCheckout? checkout = null, CancellationToken cancellationToken = default)
        {
            // A checkout passed by the caller is kept; only when it is null is the checkout for
            // the repository context's CheckoutId fetched.
            checkout ??= await _Repository.Checkouts.GetById(_Repository.Context.CheckoutId, cancellationToken: cancellationToken);
            if (checkout == null)
                throw new InvalidOperationException(Vertical.Resources.NotFoundCheckOutById);

            // States are computed for this one link and handed to the lock step with the
            // RestoreObject action, so locking completes before any lookup or copy below.
            var objTemplatedStates = await GetObjectsTemplatedStates(variativeTechnology, new List<ITechObjectsLink>(1) { link }, cancellationToken);
            await LockOriginalObjectsInCheckout(prototypeTechnology, variativeTechnology, checkout!, [link], objTemplatedStates, VariativeTechnologyActionType.RestoreObject, cancellationToken);

            // Item1 is the actual original link (Object1 the original parent, Object2 the actual
            // original object); Item2 is non-null when the parent was changed as well.
            var info = await GetTechlonogiesActualLinksNotExternalObject(link, variativeTechnology, cancellationToken);
            if (info.Item1 == null)
                throw new InvalidOperationException(Vertical.Resources.NotFoundActualVersionOfOriginalObject);

            ITechObjectsLink? linkByVariant = null;

            var originalLink = info.Item1;
            var actualOriginalObj = originalLink.Object2;
            var originalObj = originalLink.Object1;
            List<ITechObjectsLink> changedLinks = new List<ITechObjectsLink>();
            var originalObjects = new List<ITechObject>();
            var childreLinks = new List<ITechObjectsLink>();

            if (info.Item2 != null)  // если родитель тоже изменен
            {
                changedLinks.Add(info.Item2);
                originalObjects.Add(info.Item2.Object1);

                // Only when the changed parent's Object2 sits on more than one path are further
                // parent links added. These are the last links of the other paths whose link type
                // is named "Specifica", excluding Item2 itself.
                var changedParents = await _Repository.ObjectsLinks.FindAllLinksPaths(variativeTechnology.Id, info.Item2.Object2.Id, cancellationToken);

                if (changedParents != null && changedParents.Count > 1)
                {
                    var parentsLinks = changedParents.Select(item => item.LastOrDefault()).Where(item => item != null && item.ObjectsTypesLink.LinkType.Name == "Specifica" && item.Id != info.Item2.Id).Distinct().ToList();
                    if (parentsLinks != null)
                    {
                        changedLinks.AddRange(parentsLinks);
                        originalObjects.AddRange(parentsLinks.Select(item => item.Object1));
                    }
                }
            }
            else
            {
                // With no changed parent, restoring is refused if the actual original object is
                // already found on a path in the variative technology; -1 is sent when there is no
                // actual object.
                var result =
                    await _Repository.LoodsmanClient.ObjectInfo.FindPathAsync(new FindPathInputDto
                    {
                        Context = variativeTechnology.Id.ToString(),
                        IdVersion = actualOriginalObj?.Id ?? -1
                    }, cancellationToken);

                if (result?.Count > 0)
                {
                    throw new InvalidOperationException(Vertical.Resources.CannotRestoreObjectInStateOriginal);
                }
            }

            try
            {
                // The actual original object's paths in the prototype technology decide which
                // changed parents receive a copy.
                var prototypeObjPaths = await _Repository.ObjectsLinks.FindAllLinksPaths(prototypeTechnology?.Id ?? -1, actualOriginalObj!.Id, cancellationToken);
                var pathListLinks = prototypeObjPaths != null ? prototypeObjPaths.ToList() : null;

                if (pathListLinks?.Any() == true)
                {
                    var variativeTechnologiesIds = (await GetVariativeTechnologies(prototypeTechnology!, cancellationToken))?.Select(item => item.Id) ?? new List<int>();

                    // Paths are walked from last to first. A path is skipped if any of its objects
                    // has template type 270_002_030 or 270_002_040, and every path is skipped when
                    // the prototype has no variative technologies.
                    for (int i = pathListLinks.Count - 1; i >= 0; i--)
                    {
                        var path = pathListLinks[i];

                        if (path.Any(link => link.Object1.Type.TemplateTypeId is 270_002_030 or 270_002_040) || !variativeTechnologiesIds.Any())
                            continue;

                        var changedLink = path.LastOrDefault(link => link.ObjectsTypesLink.LinkType.Name == "Prototype");

                        // The last "Prototype"-typed link of the path is used only when its link
                        // type name matches that of the link being restored.
                        if (changedLink?.ObjectsTypesLink.LinkType.Name == link.ObjectsTypesLink.LinkType.Name)
                        {
                            var states = (await GetObjectTemplatedStatesByVariants(changedLink, new[] { variativeTechnology.Id }, cancellationToken)).FirstOrDefault();

                            if (states?.TemplatedState == TechObjectTemplatedStates.Exclude)
                            {
                                // A non-null result becomes the returned link and ends work on
                                // this path; a null result falls through to the changed-parent
                                // search below.
                                var res = await RestoreExcludedObjectIfParentExclude(prototypeTechnology!, variativeTechnology, link, checkout, cancellationToken);

                                linkByVariant = res ?? linkByVariant;

                                if (res != null) continue;
                            }

                            var changedParent = await FindActualChangedNotExternalObjectByOriginalObject(changedLink.Object1, variativeTechnology, cancellationToken);

                            // Equal parents are skipped, so each changed parent gets one copy, and
                            // childreLinks grows in step with originalObjects here.
                            if (changedParent != null && !originalObjects.Any(obj => obj.Equals(changedParent)))
                            {
                                originalObjects.Add(changedParent);
                                childreLinks.Add(changedLink);
                            }
                        }
                    }
                }
                else
                {
                    // With no prototype paths, the actual changed version of the original parent
                    // is the only target, paired with the original link.
                    var changedParent = await FindActualChangedNotExternalObjectByOriginalObject(originalObj!, variativeTechnology, cancellationToken);

                    if (changedParent != null)
                    {
                        originalObjects.Add(changedParent);
                        childreLinks.Add(originalLink);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // Any InvalidOperationException from the search above is replaced by this single
                // message.
                throw new InvalidOperationException(Vertical.Resources.NotFoundActualVersionOfChangedParentObject);
            }

            // Fails only when nothing was restored and no parent was found to copy under.
            if (linkByVariant == null && !originalObjects.Any())
                throw new InvalidOperationException(Vertical.Resources.NotFoundActualVersionOfChangedParentObject);

            var origObjToCopy = new Dictionary<int, ITechObjectsLink>();

            for (int i = 0; i < originalObjects.Count; i++)
            {
                var changedParend = originalObjects[i];
                // The copy joins changedParend to the actual original object, modelled on
                // originalLink.
                var copiedObject = await CreateCopy(originalLink, changedParend, actualOriginalObj, cancellationToken);

                if (copiedObject == null)
                {
                    throw new InvalidOperationException(Vertical.Resources.CouldNotCreateCopyOriginalLink);
                }

                // Keyed by parent id so the replacement loop below can find the copy for a deleted
                // parent link's Object1.
                origObjToCopy[changedParend.Id] = copiedObject;

                await CopyLinkEffectivity(originalLink, copiedObject, cancellationToken);

                // скопировать порядок, если нужно
                if (copiedObject.ObjectsTypesLink.IsOrdered && originalLink.Order.HasValue)
                {
                    await copiedObject.ChangeOrder(originalLink.Order, cancellationToken);
                }

                // The first copy becomes the return value unless a restored link was already set.
                linkByVariant ??= copiedObject;

                try
                {
                    // The recorded OriginalLinkId ties the copy back to the original link; an
                    // exception here does not stop the restore.
                    var varData = new TechObjectsLinkVariativeDataDto
                    {
                        OriginalLinkId = originalLink.Id
                    };

                    await SetObjectsLinkVariativeData(copiedObject, new TechObjectsLinkVariativeData(varData), cancellationToken);
                }
                catch
                {
                    //ignore
                }

                // Change variants come from childreLinks only when no parent links are replaced;
                // in that case originalObjects and childreLinks were filled together, so index i
                // pairs each parent with its child link.
                if (changedLinks.Count == 0)
                {
                    var childreLink = childreLinks[i];
                    await RestoreChangeVariants(changedParend, childreLink, copiedObject, cancellationToken);
                }
            }

            foreach (var changedLink in changedLinks)
            {
                // The change variants of the old parent link are read by id first, then the link
                // is deleted and the variants are moved onto the copy.
                var changeVariantsOfCopiedParent = await _Repository.LoodsmanClient.ObjectConfiguration.GetVariantsForLinkAsync(changedLink.Id, cancellationToken);

                await _Repository.Objects.Delete(changedLink, true, cancellationToken);

                // Every Object1 of changedLinks was added to originalObjects, so a copy exists for
                // it. For example, if parent 15's copy is link 900, variants 3 and 7 of the
                // deleted link each get member 900.
                foreach (var ch in changeVariantsOfCopiedParent.Select(item => item.VarianId))
                {
                    await _Repository.LoodsmanClient.ObjectConfiguration.AddMemberToChangeVariantAsync(new AddMemberToChangeVariantInputDto
                    {
                        ChangeVariantId = ch,
                        LinkId = origObjToCopy[changedLink.Object1.Id].Id
                    }, cancellationToken);
                }
            }

            // Children of the actual original object are cleared first, then each child link
            // collected above is cleared for this variant.
            await ClearVariativeDataOfChangedAndExcludedChildren(prototypeTechnology, originalLink.Object2, variativeTechnology, cancellationToken);

            foreach (var link1 in childreLinks)
            {
                await ClearVariativeDataOfExcludedChildren(prototypeTechnology, link1, variativeTechnology.Id, cancellationToken);
            }

            return linkByVariant;
        }
    }
}
