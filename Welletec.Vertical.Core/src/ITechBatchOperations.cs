using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

/// <summary>
/// Интерфейс описывает множественные операции над основными объектами.
/// </summary>
public interface ITechBatchOperations
{
    /// <summary>
    /// Возвращает всех дочерних потомков объекта. При <paramref name="isRecursive"/>, равном true, просматриваются все нижележащие уровни.
    /// При этом сначала все перечисляются потомки первого уровня, которые перечисляются перед будущими потомками второго уровня
    /// и так далее. При <paramref name="isRecursive"/>, равном false, просматривается только верхний уровень.
    /// </summary>
    /// <param name="id">Идентификатор родительского объекта.</param>
    /// <param name="isRecursive">Признак, что необходимо получить всех потомков объекта.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Коллекция потомков.</returns>
    /// <remarks>
    /// Внимание! При извлечении может произойти зацикливание. Пример:
    /// ПГ1 -> ПГ2 -> ПГ3 -> ПГ1. То есть, ПГ3 является потомком ПГ2,
    /// который является потомком ПГ1, а ПГ1 является потомком ПГ3.
    /// </remarks>
    Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(int id, bool isRecursive, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает всех дочерних потомков объекта. При <paramref name="isRecursive"/>, равном true, просматриваются все нижележащие уровни.
    /// При этом сначала все перечисляются потомки первого уровня, которые перечисляются перед будущими потомками второго уровня
    /// и так далее. При <paramref name="isRecursive"/>, равном false, просматривается только верхний уровень.
    /// </summary>
    /// <param name="ids">Коллекция идентификаторов родительских объектов.</param>
    /// <param name="isRecursive">Признак, что необходимо получить всех потомков объекта.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Коллекция потомков.</returns>
    /// <remarks>
    /// Внимание! При извлечении может произойти зацикливание. Пример:
    /// ПГ1 -> ПГ2 -> ПГ3 -> ПГ1. То есть, ПГ3 является потомком ПГ2,
    /// который является потомком ПГ1, а ПГ1 является потомком ПГ3.
    /// </remarks>
    Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(IEnumerable<int> ids, bool isRecursive, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает всех дочерних потомков объекта определённого типа. При <paramref name="isRecursive" />, равном true, просматриваются все нижележащие
    /// уровни. При этом сначала все перечисляются потомки первого уровня, которые перечисляются перед будущими потомками второго
    /// уровня и так далее. При <paramref name="isRecursive" />, равном false, просматривается только верхний уровень.
    /// </summary>
    /// <param name="id">Идентификатор родительского объекта.</param>
    /// <param name="isRecursive">Признак, что необходимо получить всех потомков объекта.</param>
    /// <param name="type">Тип объекта потомков.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Коллекция потомков.</returns>
    /// <remarks>
    /// Внимание! При извлечении может произойти зацикливание. Пример:
    /// ПГ1 -> ПГ2 -> ПГ3 -> ПГ1. То есть, ПГ3 является потомком ПГ2,
    /// который является потомком ПГ1, а ПГ1 является потомком ПГ3.
    /// </remarks>
    Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(int id, bool isRecursive, ITechObjectType type, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает всех дочерних потомков объекта определённого типа. При <paramref name="isRecursive" />, равном true, просматриваются все нижележащие
    /// уровни. При этом сначала все перечисляются потомки первого уровня, которые перечисляются перед будущими потомками второго
    /// уровня и так далее. При <paramref name="isRecursive" />, равном false, просматривается только верхний уровень.
    /// </summary>
    /// <param name="ids">Коллекция идентификаторов родительских объектов.</param>
    /// <param name="isRecursive">Признак, что необходимо получить всех потомков объекта.</param>
    /// <param name="type">Тип объекта потомков.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Коллекция потомков.</returns>
    /// <remarks>
    /// Внимание! При извлечении может произойти зацикливание. Пример:
    /// ПГ1 -> ПГ2 -> ПГ3 -> ПГ1. То есть, ПГ3 является потомком ПГ2,
    /// который является потомком ПГ1, а ПГ1 является потомком ПГ3.
    /// </remarks>
    Task<IReadOnlyList<ITechObject>> GetAllLinkedChildren(IEnumerable<int> ids, bool isRecursive, ITechObjectType type, CancellationToken cancellationToken);

    /// <summary>
    /// Обновляет контролируемые параметры технологии на основании переданных данных.
    /// </summary>
    /// <param name="technology">Технология, в объекте которой обновляются контролируемые параметры.</param>
    /// <param name="technologyTemplatedType">Тип техпроцесса.</param>
    /// <param name="parentLink">Связь родительской технологии со структурой техпроцесса.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Задача обновления контролируемых параметров.</returns>
    Task UpdateControlledParameters(ITechObject technology, TechTemplatedType technologyTemplatedType, ITechObjectsLink parentLink, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает значения атрибутов для списка связей.
    /// </summary>
    /// <param name="links">Связи.</param>
    /// <param name="attributeTypes">Типы атрибутов связей.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Значения атрибутов связей.</returns>
    Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetLinksAttributesValues(IReadOnlyList<ITechObjectsLink> links, IReadOnlyList<ITechAttributeType> attributeTypes, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает значения атрибутов для списка связей.
    /// </summary>
    /// <param name="links">Связи.</param>
    /// <param name="attributeType">Тип атрибута связей.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Значения атрибутов связей.</returns>
    Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetLinksAttributesValues(IReadOnlyList<ITechObjectsLink> links, ITechAttributeType attributeType, CancellationToken cancellationToken);

    /// <summary>
    /// Обновляет атрибуты списка связей.
    /// </summary>
    /// <param name="attributes">Значения атрибутов связей.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Задача.</returns>
    Task UpdateLinksAttributes(IReadOnlyList<UpdateLinkAttributeRequest> attributes, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает значения атрибутов для списка объектов.
    /// </summary>
    /// <param name="objects">Объекты.</param>
    /// <param name="attributeTypes">Типы атрибутов объектов.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Значения атрибутов объектов.</returns>
    Task<IReadOnlyList<ITechObjectAttribute>> GetObjectsAttributesValues(IReadOnlyList<ITechObject> objects, IReadOnlyList<ITechAttributeType> attributeTypes, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает значения атрибутов для списка объектов.
    /// </summary>
    /// <param name="objects">Объекты.</param>
    /// <param name="attributeType">Тип атрибута объектов.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Значения атрибутов объектов.</returns>
    Task<IReadOnlyList<ITechObjectAttribute>> GetObjectsAttributesValues(IReadOnlyList<ITechObject> objects, ITechAttributeType attributeType, CancellationToken cancellationToken);

    /// <summary>
    /// Обновляет атрибуты списка объектов.
    /// </summary>
    /// <param name="attributes">Значения атрибутов объектов.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Задача.</returns>
    Task UpdateObjectsAttributes(IReadOnlyList<UpdateObjectAttributeRequest> attributes, CancellationToken cancellationToken);

    /// <summary>
    /// Нумерует переданные связи учитывая доступность нумераторов.
    /// </summary>
    /// <param name="links">Связи для нумерации. Порядок важен, т.к. он определит порядок нумерации.</param>
    /// <param name="numerators">Нумераторы. Если не переданы, произойдет автоматическое обновление контролируемых параметров без нумерации.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Результаты нумерации.</returns>
    Task<List<TechObjectsLinksRenumerateResult>> RenumerateLinks(IReadOnlyList<ITechObjectsLink> links, IReadOnlyList<ITechNumerator> numerators, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает данные для последующей перенумерации связей по переданному набору нумераторов и правилам объединения вложений связей.
    /// </summary>
    /// <param name="rootObject">Объект, к которому привязан корневой объет при сборке.</param>
    /// <param name="links">Связи для нумерации. Порядок важен, т.к. он определит порядок получения значений.</param>
    /// <param name="numerators">Нумераторы. Если не переданы, буду включены все, доступные в переданном объекте для переданных связей.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    Task<List<UpdateLinkAttributeRequest>> GetRenumeratingData(ITechObject rootObject, IReadOnlyList<ITechObjectsLink> links, IReadOnlyList<ITechNumerator> numerators, CancellationToken cancellationToken);

    /// <summary>
    /// Отфильтровывает коллекцию связей по переданному набору фильтров.
    /// </summary>
    /// <param name="links">Связи.</param>
    /// <param name="filters">Фильтры.</param>
    /// <returns>Отфильтрованный список связей.</returns>
    List<TechObjectsFilterLink> FilterLinks(IEnumerable<ITechObjectsLink> links, IEnumerable<string> filters);

    /// <summary>
    /// Сортирует список связей по атрибуту связей. Текущие фильтры типов объектов и исполнений игнорируются. 
    /// </summary>
    /// <param name="links">Связи.</param>
    /// <param name="filter">Фильтр.</param>
    /// <returns>Отсортированный по возврастанию список связей.</returns>
    List<ITechObjectsLink> SortLinks(IReadOnlyList<ITechObjectsLink> links, string filter);

    /// <summary>
    /// Фильтрует коллекцию связей, оставляя только те, что соответствуют применённому исполнению для указанного объекта.
    /// </summary>
    /// <param name="links">Связи для фильтрации.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Отфильтрованная коллекция связей.</returns>
    /// <remarks>
    /// Рекомендуется использовать данный метод только для финальной фильтрации, т.к. он не подразумевает кэширования данных.
    /// </remarks>
    Task<IReadOnlyList<ITechObjectsLink>> FilterLinksByCurrentConfiguration(IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken);

    /// <summary>
    /// Фильтрует коллекцию связей, оставляя только те, что соответствуют применённому исполнению для указанного объекта.
    /// </summary>
    /// <param name="sourceObject">Объект, издатель переданных связей.</param>
    /// <param name="links">Связи для фильтрации.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Отфильтрованная коллекция связей.</returns>
    /// <remarks>
    /// Рекомендуется использовать данный метод только для финальной фильтрации, т.к. он не подразумевает кэширования данных.
    /// </remarks>
    Task<IReadOnlyList<ITechObjectsLink>> FilterLinksByCurrentConfiguration(ITechObject sourceObject, IReadOnlyList<ITechObjectsLink> links, CancellationToken cancellationToken);

    /// <summary>
    /// Определяет, является ли иерархия полученных связей валидной.
    /// </summary>
    /// <param name="links">Связи.</param>
    /// <param name="direct">Признак, что проверяются связи первого уровня.</param>
    /// <returns>Возвращает <see langword="true"/>, если иерархия полученных связей является валидной/</returns>
    bool IsHierarchyValid(IReadOnlyList<ITechObjectsLink> links, bool direct);

    /// <summary>
    /// Определяет все записи для связей указанного типа.
    /// </summary>
    /// <param name="links">Связи.</param>
    /// <param name="entryType">Тип записей связей. Если не указан, будут включены записи всех типов.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Записи.</returns>
    Task<IReadOnlyList<ITechObjectsLinkEntry>> GetAllLinksEntries(IReadOnlyList<ITechObjectsLink> links, TechObjectsLinkEntryType? entryType, CancellationToken cancellationToken);

    /// <summary>
    /// Создаёт заимствования для переданных записей связей.
    /// Записи выбираются по указанным путям гатчинга.
    /// </summary>
    /// <param name="targetRootObject">Объект, в который производится сборка.</param>
    /// <param name="targetObject">Объект, в который производится сборка.</param>
    /// <param name="targetGatheringPath">Путь, в который производится сборка. Если не указан, сборка производится в текущую технологию объекта.</param>
    /// <param name="sourceRootObject">Объект, из которого производится сборка.</param>
    /// <param name="sourceLink">Связь объекта, из которого производится сборка..</param>
    /// <param name="sourceGatheringPaths">Пути, из которых производится сборка.</param>
    /// <param name="linkType">Тип связи заимствований.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Связь для заимствования структуры.</returns>
    Task<ITechObjectsLink> CreateEntriesBorrowing(ITechObject targetRootObject, ITechObject targetObject, IReadOnlyList<int> targetGatheringPath, 
        ITechObject sourceRootObject, ITechObjectsLink sourceLink, IReadOnlyList<List<int>> sourceGatheringPaths,
        ITechLinkType linkType, CancellationToken cancellationToken);
}
