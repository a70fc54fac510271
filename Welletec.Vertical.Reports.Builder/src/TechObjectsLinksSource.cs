using System.Collections.Concurrent;

namespace Welletec.Vertical.Reports.Builder;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataTransferObjects;
using Welletec.Vertical.Core.ExtensionMethods;
using Welletec.Vertical.Helpers;
using Welletec.Vertical.Web;

/// <summary>
/// Источник связей технологических объектов для построителя отчетов <see cref="ReportBuilder"/>.
/// Связи сортируются для каждой группы с учетом фильтра.
/// Если включена конфигурация, то в результат помещаются только связи, видимые в текущей конфигурации.
/// </summary>
internal sealed class TechObjectsLinksSource
{
    private readonly ReportBuilderContext _Context;

    /// <summary>
    /// Тип объекта технологии.
    /// <see cref="TechConstantAttribute"/>
    /// </summary>
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

    /// <summary>
    /// Тип объекта рабочего места.
    /// <see cref="TechConstantAttribute"/>
    /// </summary>
    [TechConstant]
    private readonly string _COMMON_WORKSHOP_TYPE = string.Empty;

    /// <summary>
    /// Тип объекта операции.
    /// <see cref="TechConstantAttribute"/>
    /// </summary>
    [TechConstant]
    private readonly string _COMMON_OPERATION_TYPE = string.Empty;

    /// <summary>
    /// Тип связи объекта с шаблоном операции.
    /// <see cref="TechConstantAttribute"/>
    /// </summary>
    [TechConstant]
    private readonly string _TEMPLATE_OPER_LINK_TYPE = string.Empty;

    /// <summary>
    /// Тип TD-набора.
    /// <see cref="TechConstantAttribute"/>
    /// </summary>
    [TechConstant]
    private readonly string _REPORTS_TD_SET_TYPE = string.Empty;

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="TechObjectsLinksSource"/>.
    /// </summary>
    /// <param name="context">Контекст построителя отчетов.</param>
    public TechObjectsLinksSource(ReportBuilderContext context)
    {
        _Context = context;
        // Fills the [TechConstant] fields from the model. A constant left empty turns off the
        // checks that depend on it.
        context.Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    /// <summary>
    /// Получает список связей из базы данных с учетом направления связи и фильтра и сортирует его.
    /// Фильтрация по активной конфигурации также осуществляется в этом методе.
    /// </summary>
    /// <param name="mainObject">Объект, список связей которого надо получить.</param>
    /// <param name="filter">Фильтр для выборки связей. Используется синтаксис функции <see cref="ITechDataRepository.SearchObjects"/>. Допускается сложная фильтрация с использованием типов связей.
    /// Также, для упрощения формирования критериев, можно использовать следующий синтаксис:
    /// FILENAME:{value} - имя файла (без учета регистра)
    /// NAME:{value} - имя объекта (без учета регистра)
    /// CODE:{value} - код объекта (без учета регистра)
    /// TEXT:{value} - имя файла, имя объекта или код объекта (без учета регистра)
    /// TYPEINCLUDED:{typeprefix} - тип объекта входит в иерархию
    /// TYPEEXACTLY:{typeprefix} - тип объекта в точности соответствует
    /// LINKEXISTS:{linktype} - объект связан указанным типом связи
    /// Можно также использовать выражения NOT, AND, OR и скобки для формирования сложных критериев.
    /// </param>
    /// <param name="direction"><see cref="TechObjectsTypesLinkDirection"/></param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
    /// <returns>Список связей.</returns>
    public async Task<IReadOnlyList<ITechObjectsLink>> GetLinks(ITechObject mainObject, string filter, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken)
    {
        ITechDataRepository repository = _Context.Repository;

        // Stages run in a fixed order: direction, then filter, then configuration, then sort. Each
        // stage that leaves nothing returns an empty array at once.
        IReadOnlyList<ITechObjectsLink> links = await mainObject.Links.GetAllByDirection(direction, cancellationToken);
        if (!links.Any())
        {
            return Array.Empty<ITechObjectsLink>();
        }

        var filteredLinks = repository.BatchOperations.FilterLinks(links, new[] { filter });
        if (!filteredLinks.Any())
        {
            return Array.Empty<ITechObjectsLink>();
        }

        links = filteredLinks.Select(item => item.Link).ToList();

        // Configuration filtering here runs only when the repository is set to use the current
        // configuration.
        if (await _Context.Repository.ObjectsConfigurations.GetUseCurrentConfiguration(cancellationToken))
        {
            links = await _Context.Repository.BatchOperations.FilterLinksByCurrentConfiguration(links, cancellationToken);
            if (!links.Any())
            {
                return Array.Empty<ITechObjectsLink>();
            }
        }

        return repository.BatchOperations.SortLinks(links, filter).ToList();
    }

    /// <summary>
    /// Получает список связей из базы данных с учетом направления связи и фильтра, рекурсивно расширяет его, обрабатывает,
    /// включает в него контент базовых операций, если это необходимо. Фильтрация по активной конфигурации также осуществляется в этом методе.
    /// </summary>
    /// <param name="mainObject">Объект, список связей которого надо получить.</param>
    /// <param name="modelItems">Элементы модели отображения, описывающие связи.
    /// В модели описывается вхождение объектов первого уровня, для вложенных объектов
    /// рекурсивно используется модель, описывающая объекты второго уровня - <see cref="PresentationModelItemDto.Items"/>.
    /// </param>
    /// <param name="direction"><see cref="TechObjectsTypesLinkDirection"/></param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
    /// <returns>Список связей с элементами модели отображения.</returns>
    public async Task<IReadOnlyList<Tuple<ITechObjectsLink, PresentationModelItemDto>>> GetLinks(
        ITechObject mainObject,
        List<PresentationModelItemDto> modelItems,
        TechObjectsTypesLinkDirection direction,
        CancellationToken cancellationToken)
    {
        // Output order follows the model items, and within each item the sorted link order.
        // Content expanded from a child is spliced in at the child's position. Template operation
        // content always comes last.
        var result = new List<Tuple<ITechObjectsLink, PresentationModelItemDto>>();

        IReadOnlyList<ITechObjectsLink> links = await mainObject.Links.GetAllByDirection(direction, cancellationToken);

        // All model filters are applied in one pass. Each result carries its filter string, so
        // links are grouped back to their model item by comparing that string exactly.
        List<TechObjectsFilterLink> filteredLinks = _Context.Repository.BatchOperations.FilterLinks(links, modelItems.Select(item => item.Filter));
        if (filteredLinks.Count != 0)
        {
            foreach (PresentationModelItemDto modelItem in modelItems)
            {
                IReadOnlyList<ITechObjectsLink> items = filteredLinks.Where(item => item.Filter == modelItem.Filter).Select(item => item.Link).ToList();
                if (items.Count != 0)
                {
                    // Фильтруем связи по активной конфигурации
                    items = await _Context.Repository.BatchOperations.FilterLinksByCurrentConfiguration(items, cancellationToken);
                    if (items.Count != 0)
                    {
                        // Сортируем связи с учетом фильтра элемента модели

                        items = _Context.Repository.BatchOperations.SortLinks(items, modelItem.Filter);

                        if (items.Count != 0)
                        {
                            foreach (ITechObjectsLink link in items)
                            {
                                ITechObject child = link.Object2;
                                // A workplace is never emitted itself; only its expanded content
                                // is. For end-to-end documents, the linked technology's content
                                // comes first, then the workplace's own links from the item's
                                // nested model.
                                if (!string.IsNullOrEmpty(_COMMON_WORKSHOP_TYPE) && child.IsInstanceOf(_COMMON_WORKSHOP_TYPE))
                                {
                                    if (_Context.Parameters.CreateEndToEndDocument)
                                    {
                                        ITechObject? technology = await GetLinkedTechnology(child, cancellationToken);
                                        if (technology != null)
                                        {
                                            // The technology is read with the second-level items
                                            // of the whole presentation model, not with this
                                            // item's model. TD-set objects from it are left out.
                                            IReadOnlyList<Tuple<ITechObjectsLink, PresentationModelItemDto>> technologyLinks = await GetLinks(
                                                technology,
                                                _Context.PresentationModel.Items.SelectMany(item => item.Items).ToList(),
                                                TechObjectsTypesLinkDirection.BottomToTop,
                                                cancellationToken);

                                            result.AddRange(technologyLinks.Where(item => !item.Item1.Object2.IsInstanceOf(_REPORTS_TD_SET_TYPE)));
                                        }
                                    }

                                    IReadOnlyList<Tuple<ITechObjectsLink, PresentationModelItemDto>> childLinks = await GetLinks(
                                                child,
                                                modelItem.Items,
                                                TechObjectsTypesLinkDirection.BottomToTop,
                                                cancellationToken);

                                    result.AddRange(childLinks);
                                }
                                else
                                {
                                    // An operation with a linked technology is replaced by that
                                    // technology's content, and its own link is skipped. With no
                                    // technology found, the operation link is kept as is.
                                    if (!string.IsNullOrEmpty(_COMMON_OPERATION_TYPE) && _Context.Parameters.CreateEndToEndDocument && link.Object2.IsInstanceOf(_COMMON_OPERATION_TYPE))
                                    {
                                        ITechObject? operation = await GetLinkedTechnology(child, cancellationToken);
                                        if (operation != null)
                                        {
                                            IReadOnlyList<Tuple<ITechObjectsLink, PresentationModelItemDto>> operationLinks = await GetLinks(
                                                operation,
                                                _Context.PresentationModel.Items.SelectMany(item => item.Items).ToList(),
                                                TechObjectsTypesLinkDirection.BottomToTop,
                                                cancellationToken);

                                            result.AddRange(operationLinks.Where(item => !item.Item1.Object2.IsInstanceOf(_REPORTS_TD_SET_TYPE)));
                                            continue;
                                        }
                                    }

                                    result.Add(Tuple.Create(link, modelItem));
                                }
                            }
                        }
                    }
                }
            }
        }

        if (_Context.Parameters.IncludeBaseOperationsContent && !string.IsNullOrEmpty(_COMMON_OPERATION_TYPE) && mainObject.IsInstanceOf(_COMMON_OPERATION_TYPE))
        {
            // Only the first template-operation link is followed. Its content is read with the
            // same model items and direction, so a chain of templates is expanded recursively.
            ITechObject? templateOperation = (await mainObject.Links.Find(_TEMPLATE_OPER_LINK_TYPE, TechObjectsTypesLinkDirection.BottomToTop, _COMMON_OPERATION_TYPE, cancellationToken)).FirstOrDefault()?.Object2;
            if (templateOperation != null)
            {
                IReadOnlyList<Tuple<ITechObjectsLink, PresentationModelItemDto>> templateOperationLinks = await GetLinks(
                                                templateOperation,
                                                modelItems,
                                                direction,
                                                cancellationToken);

                result.AddRange(templateOperationLinks);
            }
        }

        return result;
    }

    /// <summary>
    /// Applies the numerators suitable for the data source's type to the links and returns them in
    /// the same order. When no renumbering data comes back, the input list itself is returned.
    /// </summary>
    public async Task<IReadOnlyList<Tuple<ITechObjectsLink, PresentationModelItemDto>>> GetRenumberedLinks(
        ITechObject dataSource,
        IReadOnlyList<Tuple<ITechObjectsLink, PresentationModelItemDto>> sourceLinks,
        CancellationToken cancellationToken
        )
    {
        var links = sourceLinks.Select(item => item.Item1).ToList();

        IReadOnlyList<ITechNumerator> suitableNumerators = _Context.Repository.Model.Numerators.GetSuitableNumerators(dataSource.Type);

        var renumberingLinks = await _Context.Repository.BatchOperations.GetRenumeratingData(dataSource, links, suitableNumerators, cancellationToken);

        if (renumberingLinks == null || renumberingLinks.Count == 0)
        {
            return sourceLinks;
        }

        var result = new List<Tuple<ITechObjectsLink, PresentationModelItemDto>>();

        // New values go onto wrapper copies rather than the repository objects. There is one
        // wrapper per object, so an object with several renumbered links carries all the replaced
        // links.
        var fakeObjects = new Dictionary<ITechObject, TechObjectFake>();

        foreach ((var link, var presentationModel) in sourceLinks)
        {
            // Every attribute change aimed at this link is applied. Links with no changes pass
            // through unwrapped.
            var changes = renumberingLinks.Where(item => item.Attribute.Link.Id == link.Id).ToList();

            if (changes.Count == 0)
            {
                result.Add(Tuple.Create(link, presentationModel));
                continue;
            }

            if (!fakeObjects.TryGetValue(link.Object1, out TechObjectFake? techObjectFake1))
            {
                techObjectFake1 = new TechObjectFake(link.Object1);
                fakeObjects.Add(link.Object1, techObjectFake1);
            }

            if (!fakeObjects.TryGetValue(link.Object2, out TechObjectFake? techObjectFake2))
            {
                techObjectFake2 = new TechObjectFake(link.Object2);
                fakeObjects.Add(link.Object2, techObjectFake2);
            }

            var newLink = new TechObjectsLinkFake(link, techObjectFake1, techObjectFake2);
            // Both ends must see the new link so that navigation from either object reaches the
            // renumbered values.
            techObjectFake1.Links.Replace(link, newLink);
            techObjectFake2.Links.Replace(link, newLink);

            foreach (var attributeUpdateDto in changes)
            {
                // Changes whose attribute id is not found on the wrapped link are skipped.
                var attr = (await newLink.Attributes.GetAll(cancellationToken)).FirstOrDefault(item => item.Id == attributeUpdateDto.Attribute.Id);
                if (attr != null)
                {
                    await attr.SetValue(attributeUpdateDto.NewValue, cancellationToken);
                }
            }
            result.Add(Tuple.Create<ITechObjectsLink, PresentationModelItemDto>(newLink, presentationModel));
        }

        return result;
    }

    /// <summary>
    /// Получает технологию, по которой выполняется операция или по которой запущено рабочее место.
    /// </summary>
    /// <param name="sourceObject">Операция или рабочее место, для которых ищется технология.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
    /// <returns>Объект технологии.</returns>
    private async Task<ITechObject?> GetLinkedTechnology(ITechObject sourceObject, CancellationToken cancellationToken)
    {
        // Takes the first bottom-to-top link of the template-operation link type whose target is a
        // technology. Returns null when there is none.
        return (await sourceObject.Links.GetAllByDirection(TechObjectsTypesLinkDirection.BottomToTop, cancellationToken)).FirstOrDefault(item => item.IsInstanceOf(_TEMPLATE_OPER_LINK_TYPE) && item.Object2.IsInstanceOf(_COMMON_TECHNOLOGY_TYPE))?.Object2;
    }
}
