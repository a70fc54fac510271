/*
 * Copies the operations linked to a template technology or workshop into a target object, links
 * each copy back to its template operation, and links the target to the template.
 * ValidateTargetRoot and ValidateTemplateRoot decide from object type, templated state and
 * existing links whether an object may act as target or as template. They throw
 * InvalidOperationException with a resource message on the first rule that fails.
 * FillStructureByTemplate runs the copies concurrently in a bounded batch, then sets their order
 * once all have finished. Every type and link name used comes from the constant string fields,
 * which the constructor fills from the repository model.
 */
using Welletec.Vertical.Core;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Web.Server
{
    internal class FillScructureByTemplateHelper
    {
        /// <summary>
        /// Repository that supplies model metadata, object copying, static link search and template
        /// state queries.
        /// </summary>
        private readonly ITechDataRepository _Repository;

        /// <summary>
        /// The fields below hold names of object and link types. Only FillConstantFieldsValues in
        /// the constructor assigns them, so each stays an empty string until it runs.
        /// </summary>
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
        [TechConstant]
        private readonly string _TEMPLATE_OPER_LINK_TYPE = string.Empty;
        [TechConstant]
        private readonly string _TEMPLATE_LINK_TYPE = string.Empty;
        [TechConstant]
        private readonly string _COMMON_OPERATION_TYPE = string.Empty;
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_OPER_LINK_TYPE = string.Empty;
        [TechConstant]
        private readonly string _COMMON_WORKSHOP_TYPE = string.Empty;
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE = string.Empty;

        public FillScructureByTemplateHelper(ITechDataRepository repository)
        {
            _Repository = repository;
            // Must complete before any method of this class runs, because every lookup by type or
            // link name reads these fields.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
        }

        /// <summary>
        /// <para>Выполняет сопоставление корневых объектов структур target и template, а так же объектов в их структурах согласно связям, а так же вставляет копии объектов из структуры template в структуру target.</para>
        /// <para>Корневыми объектами могут быть, как правило, Технология, или Цех тех процесса.</para>
        /// <para>Для того чтобы выполнить сопоставление, необходимо найти первый объект в структуре target, который связан с первым объектом в структуре template, при каком-либо благоприятном типе связи.</para>
        /// <para>После этого выполняется рекурсивный поиск всех совпадений объектов из структуры target с шаблонными объектами в структуре template, как например операции внутри техпроцесса, которые оторбражены как связи между техпроцессом и операциями, или переходы внутри техпроцесса,
        /// а так же вставка операций template в коллекцию объектов target.</para>
        /// <para>На практие, сопоставление и вставка структуры templte в структуру target подразумевает вставку копий объектов из template в target.</para>
        /// <para>Выполняет создание копий всех объектов из структуры template в структуру target, и подключение объектов к структуре target согласно сопоставлению полученных копий с оригинальными объектами из structure template, и согласно типам связей соответсвующих объектов.</para>
        /// <para>Из всех объектов структуры template, только операции исключаются из структуры template, и вставляются в структуру target.</para>
        /// </summary>
        /// <param name="targetRoot">Корневой объект из структуры targetRoot</param>
        /// <param name="templateRoot">Корневой объект из структуры template</param>
        /// <param name="cancellationToken"></param>
        public async Task<IReadOnlyList<TechObjectCopyResult>> FillStructureByTemplate(ITechObject targetRoot, ITechObject templateRoot, CancellationToken cancellationToken)
        {
            if (targetRoot == null)
            {
                throw new ArgumentNullException(nameof(targetRoot));
            }
            if (templateRoot == null)
            {
                throw new ArgumentNullException(nameof(templateRoot));
            }

            // Link type that marks the target as depending on the template; it is created at the
            // end once at least one copy result exists.
            ITechLinkType? dependsOnLink = _Repository.Model.LinksTypes
                .GetByName(_TEMPLATE_LINK_TYPE);

            if (dependsOnLink == null)
            {
                throw new InvalidOperationException(string.Format(Resources.LinkIsMissingOrNotConfiguredInModel, _TEMPLATE_LINK_TYPE));
            }

            // The model must allow this link directly from the target's type to the template's
            // type; otherwise nothing is copied.
            if (!dependsOnLink.Model.ObjectsTypesLinks.Contains(targetRoot.Type, templateRoot.Type, dependsOnLink, TechObjectsTypesLinkDirection.Direct))
            {
                throw new InvalidOperationException(Resources.LinkIsMissingBetweenSelectedObjectAndTechnologyInModel);
            }

            // Link type that ties each operation copy to the template operation it was copied
            // from.
            ITechLinkType? usesLink = _Repository.Model.LinksTypes
                .GetByName(_TEMPLATE_OPER_LINK_TYPE);

            if (usesLink == null)
            {
                throw new InvalidOperationException(string.Format(Resources.LinkIsMissingOrNotConfiguredInModel, _TEMPLATE_OPER_LINK_TYPE));
            }

            // Existing direct links of the target, read before any copy is added, so the maximum
            // below reflects only the prior content.
            IReadOnlyList<ITechObjectsLink> linksList = await targetRoot.Links.GetAllByDirection(TechObjectsTypesLinkDirection.Direct, cancellationToken);
            // Highest order among the target's existing technology-operation and
            // technology-workshop links. It is 0 when there is no such link or every order is
            // null, because Max over nullable ints returns null in those cases. Copies are shifted
            // past this value: with existing orders 1, 2 and 5 it is 5, and a template operation
            // of order 3 ends at order 8.
            int existingLinksMaxOrder = linksList.Where(item => item.IsInstanceOfAny([_COMMON_TECHNOLOGY_OPER_LINK_TYPE, _COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE])).Max(item => item.Order) ?? 0;

            // Template operations are the template root's direct links of the technology-operation
            // link type whose second object is of the operation type.
            IReadOnlyList<ITechObjectsLink> operations = await _Repository.ObjectsStaticLinks.Find(
                templateRoot,
                _COMMON_TECHNOLOGY_OPER_LINK_TYPE,
                _COMMON_OPERATION_TYPE,
                TechObjectsTypesLinkDirection.Direct,
                cancellationToken);

            // Maps a template link id to the link of its copy; it is concurrent because the copy
            // tasks write to it in parallel.
            ConcurrentDictionary<int, ITechObjectsLink> mapping = [];
            // Caps the copy tasks running at once at Globals.BatchSize; a permit is taken before
            // each task starts and returned when it ends.
            SemaphoreSlim semaphore = new(Globals.BatchSize, Globals.BatchSize);
            // Tasks are stored in start order, so the result list keeps that order even though the
            // tasks finish in any order.
            List<Task<TechObjectCopyResult?>> tasks = [];

            // Operations without an order start last, since a null order sorts as int.MaxValue;
            // ties are broken by id.
            foreach (ITechObjectsLink operation in operations.OrderBy(item => item.Order ?? int.MaxValue).ThenBy(item => item.Id))
            {
                // Holds the loop while BatchSize copies are running; cancellation throws here and
                // stops any further copies from starting.
                await semaphore.WaitAsync(cancellationToken);

                tasks.Add(Task.Run(async () =>
                {
                    // The model must allow the uses link between objects of the operation's type.
                    // If it does not, no copy is made and only a descriptive message is returned
                    // for that operation.
                    if (!usesLink.Model.ObjectsTypesLinks.Contains(operation.Object2.Type, operation.Object2.Type, usesLink, TechObjectsTypesLinkDirection.Direct))
                    {
                        string description = string.Format(Resources.ObjectNoLinkToType, operation.Object2.Name + " (" + operation.Object2.Type.Name + ")", usesLink.Name, operation.Object2.Type.Name);
                        return new TechObjectCopyResult
                        {
                            Descriptions = [description],
                        };
                    }

                    // Operations whose type binding forbids a copy yield null and are dropped from
                    // the result without a message.
                    if (!CanCreateCopyWithObj(operation.Object2))
                    {
                        return null;
                    }

                    TechObjectCopyResult operationCopy = await _Repository.Objects.CreateCopy(targetRoot, operation, false, cancellationToken);

                    if (operationCopy.Object != null)
                    {
                        // Links the new copy to its template operation, so each copied operation
                        // keeps a record of where it came from.
                        await operationCopy.Object.Links.Create(operation.Object2, usesLink, cancellationToken);
                    }

                    // Only copies that produced a link are mapped; the others keep whatever order
                    // CreateCopy gave them.
                    if (operationCopy.Link != null)
                    {
                        mapping[operation.Id] = operationCopy.Link;
                    }

                    return operationCopy;
                }).ContinueWith(t =>
                {
                    // Releases the permit before reading the result, so it is returned even when
                    // the copy task failed; reading Result then rethrows that failure wrapped in
                    // AggregateException.
                    semaphore.Release();
                    return t.Result;
                }));
            }

            // All copies finish before ordering starts, so every mapping entry is present.
            await Task.WhenAll(tasks);

            // Keeps both copied and message-only results and drops the null ones.
            List<TechObjectCopyResult> result = [.. tasks.Where(item => item.Result != null).Select(item => item.Result!)];

            // The dependency link is created when at least one non-null result exists, including a
            // result that holds only a message.
            if (result.Any())
            {
                await targetRoot.Links.Create(templateRoot, dependsOnLink, cancellationToken);
            }

            // Only operations that have an order on an ordered link type are reordered, processed
            // in ascending template order.
            foreach (ITechObjectsLink operation in operations.Where(item => item.ObjectsTypesLink.IsOrdered && item.Order.HasValue).OrderBy(item => item.Order))
            {
                if (mapping.TryGetValue(operation.Id, out ITechObjectsLink? operationtLinkCopy))
                {
                    // Moves the copy to its template order shifted by the target's prior maximum,
                    // which places the copies after the existing links.
                    await operationtLinkCopy.ChangeOrder(operation.Order + existingLinksMaxOrder, cancellationToken);
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts a technology, or a workshop inside one, that is neither a template nor a variant,
        /// is not read-only and is not yet linked to a template.
        /// </summary>
        public async Task ValidateTargetRoot(ITechObject target, CancellationToken cancellationToken)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // Only technologies and workshops are accepted; any other type reaches the else branch
            // and throws UnsupportedObjectType.
            if (target.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE) || target.IsInstanceOf(_COMMON_WORKSHOP_TYPE))
            {
                // A target that already has a direct template link cannot take a second template.
                if (await target.Links.Any(_TEMPLATE_LINK_TYPE, TechObjectsTypesLinkDirection.Direct, cancellationToken))
                {
                    throw new InvalidOperationException(string.Format(Resources.TargetAlreadyDependsOnTemplate, target.DisplayName));
                }

                if (target.IsReadOnly)
                {
                    throw new InvalidOperationException(Resources.ObjectIsReadOnly);
                }

                if (target.IsInstanceOf(_COMMON_WORKSHOP_TYPE))
                {
                    // The owning technology is found through a technology-workshop link in either
                    // direction; the first link found is used, and its first object is taken as
                    // the technology.
                    IReadOnlyList<ITechObjectsLink> workshopLinks = await target.Links.Find(_COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE, TechObjectsTypesLinkDirection.Any, _COMMON_TECHNOLOGY_TYPE, cancellationToken);
                    ITechObjectsLink? technologyLink = workshopLinks.FirstOrDefault();
                    if (technologyLink == null)
                    {
                        throw new InvalidOperationException(string.Format(Resources.WorkshopIsNotPartOfTechnology, target.DisplayName));
                    }

                    // The owning technology must have templated type None.
                    if (await _Repository.TemplateManager.GetTechnologyTemplatedType(technologyLink.Object1, cancellationToken) != TechTemplatedType.None)
                    {
                        throw new InvalidOperationException(string.Format(Resources.WorkshopEntryMustBePartOfSingleTechnology, target.DisplayName));
                    }
                }
                else
                {
                    // A technology target must itself have templated type None.
                    if (await _Repository.TemplateManager.GetTechnologyTemplatedType(target, cancellationToken) != TechTemplatedType.None)
                    {
                        throw new InvalidOperationException(string.Format(Resources.SingleTechnologyExpected, target.DisplayName));
                    }

                    // A technology that already holds workshops through direct links is refused
                    // with WorkshopEntryDetected.
                    if (await target.Links.Any(_COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE, TechObjectsTypesLinkDirection.Direct, _COMMON_WORKSHOP_TYPE, cancellationToken))
                    {
                        throw new InvalidOperationException(Resources.WorkshopEntryDetected);
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format(Resources.UnsupportedObjectType, target.Type.Name));
            }
        }

        public async Task ValidateTemplateRoot(ITechObject template, CancellationToken cancellationToken)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }

            // A workshop template is checked through its owning technology and a technology
            // template is checked directly; any other type is refused.
            if (template.IsInstanceOf(_COMMON_WORKSHOP_TYPE))
            {
                IReadOnlyList<ITechObjectsLink> workshopLinks = await template.Links.Find(_COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE, TechObjectsTypesLinkDirection.Any, _COMMON_TECHNOLOGY_TYPE, cancellationToken);
                ITechObjectsLink? technologyLink = workshopLinks.FirstOrDefault();
                if (technologyLink == null)
                {
                    throw new InvalidOperationException(string.Format(Resources.WorkshopIsNotPartOfTechnology, template.DisplayName));
                }

                // Unlike the target check, the owning technology here must have templated type
                // Template.
                if (await _Repository.TemplateManager.GetTechnologyTemplatedType(technologyLink.Object1, cancellationToken) != TechTemplatedType.Template)
                {
                    throw new InvalidOperationException(string.Format(Resources.WorkshopEntryMustBePartOfTemplateTechnology, template.DisplayName));
                }

                // A template technology that already has variative technologies is refused.
                if (await _Repository.TemplateManager.HasVariativeTechnologies(technologyLink.Object1, cancellationToken))
                {
                    throw new InvalidOperationException(Resources.TechnologyInstanseDetected);
                }
            }
            else if (template.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))
            {
                if (await _Repository.TemplateManager.GetTechnologyTemplatedType(template, cancellationToken) != TechTemplatedType.Template)
                {
                    throw new InvalidOperationException(Resources.TemplateTechnologyExpected);

                }

                // A template technology that holds workshops through direct links is refused.
                if (await template.Links.Any(_COMMON_TECHNOLOGY_WORKSHOP_LINK_TYPE, TechObjectsTypesLinkDirection.Direct, _COMMON_WORKSHOP_TYPE, cancellationToken))
                {
                    throw new InvalidOperationException(Resources.WorkshopEntryDetected);
                }

                if (await _Repository.TemplateManager.HasVariativeTechnologies(template, cancellationToken))
                {
                    throw new InvalidOperationException(Resources.TechnologyInstanseDetected);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format(Resources.UnsupportedObjectType, template.Type.Name));
            }
        }

        /// <summary>
        /// A copy is allowed when the type binding is never external, when it is customizable and
        /// this object has no external id, or when the binding type is Model. Because &amp;&amp;
        /// binds tighter than ||, the empty-id test applies only to the customizable case. For
        /// example, a customizable object with an ExternalId set and a non-Model binding type is
        /// refused.
        /// </summary>
        private static bool CanCreateCopyWithObj(ITechObject obj)
        {
            return obj.Type.Binding.AssociationType == TechObjectTypeBindingAssociationType.NeverExternal
                || obj.Type.Binding.AssociationType == TechObjectTypeBindingAssociationType.Customizable && string.IsNullOrEmpty(obj.ExternalId)
                || obj.Type.Binding.Type == TechObjectTypeBindingType.Model;
        }
    }
}
