/*
 * Creates new versions of technology objects and chooses which segment of the dotted version
 * number the new version increases. CreateVersion and CreateVariativeVersion first check the link
 * path to the parent. When a dynamic rule is active, each link is swapped for its dynamic link,
 * and the result must form a valid hierarchy. They then call
 * DetermineVersionSegmentIndexToIncrease and hand the work to the repository or its template
 * manager. Every type check compares against the constant fields, so the constructor has to fill
 * them before any method runs. GetObjectWithLinkById finds the object a link points at and accepts
 * a dynamic-link target only when it satisfies the active rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Web.Server
{
    class ObjectHelper
    {
        #region Fields

        private readonly ITechDataRepository _Repository;
        #region Константы из модели

        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
        [TechConstant]
        private readonly string _COMMON_OBJECT_CHANGE_LINK_TYPE = string.Empty;
        [TechConstant]
        private readonly string _COMMON_CHANGE_TYPE = string.Empty;

        #endregion

        #endregion

        public ObjectHelper(ITechDataRepository repository)
        {
            _Repository = repository;
            // This must run before any other member is used. The three TechConstant fields start
            // as empty strings, and every IsInstanceOf, GetByName and Links.Find call below uses
            // whatever values they hold after this call.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
        }

        public async Task<TechObjectCreateVersionResult> CreateVersion(ITechObject techObject, List<ITechObjectsLink> pathToParent, ITechObject? versionDeterminator, int defaultVersionSegmentToIncrease, CancellationToken cancellationToken)
        {
            if (techObject == null)
            {
                throw new ArgumentNullException(nameof(techObject));
            }

            // An empty list is rejected here with ArgumentNullException, so this method never
            // reaches ValidatePath's early return for an empty path.
            if (pathToParent == null || pathToParent.Count == 0)
            {
                throw new ArgumentNullException(nameof(pathToParent));
            }

            // The result can differ from pathToParent: when a dynamic rule is active, it holds the
            // matching dynamic links in the same order.
            var links = await ValidatePath(pathToParent, cancellationToken);

            if (versionDeterminator is null)
            {
                // If no determinator is given, the Object1 of the last validated link decides
                // which version segment is increased.
                versionDeterminator = links.LastOrDefault()?.Object1;
            }

            #region Ограничения на работу только с "Технологиями"

            // In a technology context, the object in context must be a technology whose templated
            // type is None. Prototype and Single technologies are the kinds CreateVariativeVersion
            // accepts.
            if (IsTechnologyContext())
            {
                var techObjectInContext = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (techObjectInContext is null)
                {
                    throw new NotFoundException(Resources.NotFoundTechnologyById);
                }
                if (!techObjectInContext.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                {
                    throw new UnprocessableEntityException(Resources.ThisObjectIsNotTechnology);
                }
                var templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(techObjectInContext, cancellationToken);
                if (templatedType != TechTemplatedType.None)
                {
                    throw new UnprocessableEntityException(Resources.TechnologyIsNotNormal);
                }
            }

            #endregion

            // The index is computed only after the path and context checks pass, so a rejected
            // request never looks up the model setting.
            int versionSegmentToIncreaseIndex = await DetermineVersionSegmentIndexToIncrease(versionDeterminator, defaultVersionSegmentToIncrease, cancellationToken);

            var result = await _Repository.Objects.CreateVersion(techObject, links, versionSegmentToIncreaseIndex, cancellationToken);

            // When the object being versioned is the context object itself, the new version's
            // numerators are replaced with an empty set.
            if (IsTechnologyContext() && techObject.Id == _Repository.Context.ObjectId)
            {
                await result.TargetObject.Numerators.SetNumerators(new ITechNumerator[] { }, cancellationToken);
            }

            return result;
        }

        public async Task<VariativeVersionCreationResult> CreateVariativeVersion(ITechObject technology, ITechObject techObject, List<ITechObjectsLink> pathToParent, ITechObject? versionDeterminator, RootVariativeVersionCreationType rootVersionCreationType, VariativeVersionCreationType versionCreationType, int defaultVersionSegmentToIncrease, CancellationToken cancellationToken)
        {
            if (technology == null)
            {
                throw new ArgumentNullException(nameof(technology));
            }

            if (techObject == null)
            {
                throw new ArgumentNullException(nameof(techObject));
            }

            if (pathToParent == null)
            {
                throw new ArgumentNullException(nameof(pathToParent));
            }

            // Unlike CreateVersion, the technology is passed in and checked directly instead of
            // being read from the context. It must be a Prototype or Single template.
            if (!technology.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
            {
                throw new UnprocessableEntityException(Resources.ThisObjectIsNotTechnology);
            }

            var templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            if (templatedType != TechTemplatedType.Prototype && templatedType != TechTemplatedType.Single)
            {
                throw new UnprocessableEntityException(Resources.TechnologyIsNotPrototypeOrSingle);
            }

            ObjectHelper helper = new ObjectHelper(_Repository);

            // This branch versions the prototype itself. The technology is used both as owner and
            // as object, with no parent link, no path and no variative creation type, and
            // versionDeterminator is ignored.
            if (technology.Id == techObject.Id && templatedType == TechTemplatedType.Prototype)
            {
                try
                {
                    var versionSegmentToIncreaseIndex = await helper.DetermineVersionSegmentIndexToIncrease(technology, defaultVersionSegmentToIncrease, cancellationToken);

                    var result = await _Repository.TemplateManager.CreateVersion(technology, templatedType, technology, null, null, versionSegmentToIncreaseIndex, rootVersionCreationType, null, cancellationToken);
                    // Numerators are cleared only when the template manager returns a prototype
                    // other than the source technology.
                    if (result.Prototype.Id != technology.Id)
                        await result.Prototype.Numerators.SetNumerators(new ITechNumerator[] { }, cancellationToken);

                    return result;
                }
                catch (System.Exception ex)
                {
                    // Every failure in this block, including cancellation, is rethrown as
                    // UnprocessableEntityException that carries only the original message.
                    throw new UnprocessableEntityException(ex.Message);
                }
            }
            else
            {
                var links = pathToParent;

                // Unlike CreateVersion, an empty path is allowed here and skips validation. A
                // non-empty path goes through the same dynamic mapping and hierarchy check as
                // ValidatePath.
                if (pathToParent.Count > 0)
                {
                    if (_Repository.Context.DynamicModeSettings.RuleId > 0)
                    {
                        var dynamicLinks = await _Repository.ObjectsDynamicLinks.GetDynamicLinks(pathToParent, cancellationToken);
                        if (dynamicLinks.Count != pathToParent.Count || dynamicLinks.Any(item => !item.DynamicModeStatus.SatisfiesDynamicRule))
                        {
                            throw new UnprocessableEntityException(Resources.IncorrectSequenceOfLinks);
                        }

                        links = dynamicLinks.Select(item => (ITechObjectsLink)item).ToList();
                    }

                    if (!_Repository.BatchOperations.IsHierarchyValid(links, false))
                    {
                        throw new UnprocessableEntityException(Resources.IncorrectSequenceOfLinks);
                    }
                }

                try
                {
                    var versionSegmentToIncreaseIndex =
                        await helper.DetermineVersionSegmentIndexToIncrease(versionDeterminator ?? technology,
                            defaultVersionSegmentToIncrease, cancellationToken);
                    // The first link of the path, which may have been remapped, is passed as the
                    // parent link together with the whole path.
                    var result = await _Repository.TemplateManager.CreateVersion(technology, templatedType, techObject, links.FirstOrDefault(), links, versionSegmentToIncreaseIndex, rootVersionCreationType, versionCreationType, cancellationToken);
                    return result;
                }
                catch (System.Exception ex)
                {
                    throw new UnprocessableEntityException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns a 1-based segment index. If the determinator is writable, has change links and
        /// has a parent version, the first segment where the two versions differ is chosen, with
        /// the shorter version padded with zeros. For example, parent 1.2 and current 1.3 give 2,
        /// and parent 1.2 and current 1.2.1 give 3. Otherwise the model setting decides the result.
        /// </summary>
        public async Task<int> DetermineVersionSegmentIndexToIncrease(ITechObject? rootObject, int defaultVersionSegmentIndex, CancellationToken cancellationToken)
        {
            int result = 1;

            ITechObject? versionDeterminator = rootObject;
            // With no root object, the object in context takes its place, and it must be a
            // technology.
            if (rootObject is null)
            {
                var techObjectInContext = await _Repository.Objects.GetById(_Repository.Context.ObjectId, cancellationToken);
                if (techObjectInContext is null)
                {
                    throw new System.InvalidOperationException(Resources.NotFoundTechnologyById);
                }
                if (!techObjectInContext.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
                {
                    throw new System.InvalidOperationException(Resources.ThisObjectIsNotTechnology);
                }

                versionDeterminator = techObjectInContext;
            }

            // Only objects above ReadOnly access are checked for change links. Read-only objects
            // go straight to the default handling.
            if (versionDeterminator.AccessLevel > TechObjectAccessLevel.ReadOnly)
            {
                var links = await versionDeterminator.Links.Find(_COMMON_OBJECT_CHANGE_LINK_TYPE, TechObjectsTypesLinkDirection.Any, _COMMON_CHANGE_TYPE, cancellationToken);
                if (links.Any())
                {
                    var parentVersion = await versionDeterminator.GetParentVersion(cancellationToken);
                    if (parentVersion != null)
                    {
                        int[] parentVersionNumbers = ObjectHelper.GetVersionNumbers(parentVersion.Version);
                        int[] versionNumbers = ObjectHelper.GetVersionNumbers(versionDeterminator.Version);
                        int maxLenght = Math.Max(parentVersionNumbers.Length, versionNumbers.Length);

                        for (int i = 0; i < maxLenght; i++)
                        {
                            int parentDigit = i < parentVersionNumbers.Length ? parentVersionNumbers[i] : 0;
                            int digit = i < versionNumbers.Length ? versionNumbers[i] : 0;

                            if (parentDigit != digit)
                            {
                                return i + 1;
                            }
                        }
                    }
                }
            }

            // This is reached when no differing segment was found. A default below 1 throws here
            // even when the change-link branch ran.
            if (defaultVersionSegmentIndex < 1)
            {
                throw new InvalidOperationException(Resources.WrongDefaultVersionSegmentIndex);
            }

            var modelParamDefVerIdx = await _Repository.CustomDataManager.GetModelCustomDataDictionary<int>(new Guid("{9e9542a7-44ca-4237-8a98-38d2c655b240}"), cancellationToken);

            // The default is kept only if it does not exceed the model value; otherwise the result
            // falls back to 1, not to the model value. With a model value of 3, a default of 2
            // gives 2 and a default of 4 gives 1.
            if (defaultVersionSegmentIndex <= modelParamDefVerIdx)
            {
                result = defaultVersionSegmentIndex;
            }

            return result;
        }

        public async Task<ITechObject> GetObjectWithLinkById(int id, ITechObjectsLink link, CancellationToken cancellationToken)
        {
            // A direct match on the link's own target needs no dynamic lookup.
            if (id == link.Object2.Id)
            {
                return link.Object2;
            }

            if (_Repository.Context.DynamicModeSettings.IsEmpty)
            {
                throw new System.InvalidOperationException(Resources.ThisLinkNotApplyToObject);
            }

            // Reads again the dynamic links going out from Object1 in the direct direction with
            // the same link type and target type, and keeps the one that has this link's id.
            var dynamicLink = (await _Repository.ObjectsDynamicLinks.GetDynamicLinks(link.Object1,
                    new[] { link.ObjectsTypesLink.LinkType.Name }, new[] { link.ObjectsTypesLink.ObjectType2.Name }, TechObjectsTypesLinkDirection.Direct, cancellationToken))
                .FirstOrDefault(item => item.Id == link.Id);
            if (dynamicLink is null)
            {
                throw new System.InvalidOperationException(Resources.ThisLinkNotApplyToObject);
            }

            // The dynamic link is accepted only if it targets the requested id, lists that id
            // among its version ids and satisfies the active rule.
            if (dynamicLink.Object2.Id != id || !dynamicLink.DynamicModeStatus.VersionIds.Contains(id) ||
                !dynamicLink.DynamicModeStatus.SatisfiesDynamicRule)
            {
                throw new System.InvalidOperationException(Resources.ThisLinkNotApplyToObject);
            }

            return dynamicLink.Object2;
        }

        #region Private

        private async Task<List<ITechObjectsLink>> ValidatePath(List<ITechObjectsLink> path, CancellationToken cancellationToken)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            // An empty path is returned unchanged without any checks.
            if (path.Count == 0)
            {
                return path;
            }

            // When a dynamic rule is active, every link must map to a dynamic link that satisfies
            // the rule. A different count, or any link that fails the rule, throws.
            if (_Repository.Context.DynamicModeSettings.RuleId > 0)
            {
                var dynamicLinks = await _Repository.ObjectsDynamicLinks.GetDynamicLinks(path, cancellationToken);
                if (dynamicLinks.Count != path.Count || dynamicLinks.Any(item => !item.DynamicModeStatus.SatisfiesDynamicRule))
                {
                    throw new UnprocessableEntityException(Resources.IncorrectSequenceOfLinks);
                }

                // The path is replaced by the dynamic links, so callers get those back instead of
                // their input.
                path = dynamicLinks.Select(item => (ITechObjectsLink)item).ToList();
            }

            // The hierarchy check runs on the path as it now stands, whether or not it was
            // remapped.
            if (!_Repository.BatchOperations.IsHierarchyValid(path, false))
            {
                throw new UnprocessableEntityException(Resources.IncorrectSequenceOfLinks);
            }

            return path;
        }

        /// <summary>
        /// Returns true only when the context type exists and derives from the technology type
        /// named in the model. It returns false if either type is missing.
        /// </summary>
        private bool IsTechnologyContext()
        {
            var techType = _Repository.Model.ObjectsTypes.GetById(_Repository.Context.TypeId);
            if (techType is null)
            {
                return false;
            }

            var typeDetail = _Repository.Model.ObjectsTypes.GetByName(_COMMON_TECHNOLOGY_TYPE);
            return typeDetail is not null && techType.IsDerivedFrom(typeDetail);
        }

        /// <summary>
        /// Splits the string on dots and parses each part with int.Parse, so 1.2.10 gives [1, 2,
        /// 10]. An empty or non-numeric part throws FormatException.
        /// </summary>
        internal static int[] GetVersionNumbers(string version)
        {
            return version
                .Split('.')
                .Select(number => int.Parse(number))
                .ToArray();
        }

        #endregion
    }
}
