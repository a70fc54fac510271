using Welletec.ComplexValues;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Сервис управления вариативными технологиями.
    /// </summary>
    public interface ITechTemplateManager
    {
        /// <summary>
        /// Возвращает тип вариации технологии.
        /// </summary>
        /// <param name="technology">Техобъект технологии для получения типа вариации.</param>
        /// <param name="cancellationToken"></param>
        /// <remarks>В качестве параметра "technology" может быть передан объект любой версии технологии.</remarks>
        /// <returns>Тип вариации технологии.</returns>
        Task<TechTemplatedType> GetTechnologyTemplatedType(ITechObject technology, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает статус на основе состояние объекта и объекта вариативной вариации технологии.
        /// </summary>
        /// <param name="variativeTechnology">Техобъект вариативной вариации технологии.</param>
        /// <param name="link">Техсвязь.</param>
        /// <param name="cancellationToken"></param>
        /// <remarks>В качестве параметра вариативной технологии может быть передан объект любой версии вариативной технологии <see cref="TechTemplatedType.Normal"/>.</remarks>
        /// <returns>Статус объекта.</returns>
        Task<TechObjectTemplatedStates> GetObjectTemplatedState(ITechObject variativeTechnology, ITechObjectsLink link, CancellationToken cancellationToken);

        /// <summary>
        /// Получает тип вариативности для объектов
        /// </summary>
        /// <param name="technologies"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<List<TechTemplatedType>> GetTechnologiesTemplatedTypes(List<ITechObject> technologies, CancellationToken cancellationToken);

        /// <summary>
        /// Получает статусы объектов для указанной вариативной вариации технологии по указанным техсвязям.
        /// </summary>
        /// <param name="variativeTechnologyId">Техобъект вариативной вариации технологии.</param>
        /// <param name="links">Список техсвязей, для которых необходимо получить информацию о внесеннии изменений в вариативные вариации технологии</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Коллекция словарей с информацией о вариативных вариациях технологии объектов, для которых существуют в оригинальной вариации технологии(идентификатор объекта, для которого создаётся коллекция, - ключ, - коллекция, в которой ключ - идентификатор вариативной вариации технологии, а значение - вариативная вариация технологии, для которой существует информация о её вариации).</returns>
        Task<Dictionary<int, TechObjectTemplatedStates>> GetObjectsTemplatedStates(int variativeTechnologyId, List<ITechObjectsLink> links, CancellationToken cancellationToken);
        /// <summary>
        /// Получает статусы объектов для указанной вариативной вариации технологии по указанным техсвязям.
        /// </summary>
        /// <param name="variativeTechnology">Техобъект вариативной вариации технологии.</param>
        /// <param name="links">Список техсвязей, для которых необходимо получить информацию о внесеннии изменений в вариативные вариации технологии</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Коллекция словарей с информацией о вариативных вариациях технологии объектов, для которых существуют в оригинальной вариации технологии(идентификатор объекта, для которого создаётся коллекция, - ключ, - коллекция, в которой ключ - идентификатор вариативной вариации технологии, а значение - вариативная вариация технологии, для которой существует информация о её вариации).</returns>
        Task<Dictionary<int, TechObjectTemplatedStates>> GetObjectsTemplatedStates(ITechObject variativeTechnology, List<ITechObjectsLink> links, CancellationToken cancellationToken);

        /// <summary>
        /// Получает коллекцию объектов модели имеющих изменения во всех вариативных вариациях технологии, включающих указанный техобъект.
        /// </summary>
        /// <param name="originalObj">Техобъект, для которого необходимо получить измененные объекты во всех вариативных вариациях технологии, которые включают данный техобъект.</param>
        /// <param name="cancellationToken"></param>
        /// <remarks>В качестве параметра может быть передан техобъект любого типа вариации.</remarks>
        /// <returns>Техобъект, измененный техобъект на изменения которого поступил запрос - null.</returns>
        Task<IReadOnlyList<ITechObject>> GetChangedObjects(ITechObject originalObj, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает техобъект корня оригинальной вариации технологии вариативной вариации технологии.
        /// </summary>
        /// <param name="variativeTechnology">Техобъект вариативной вариации технологии для получения объекта корня оригинальной вариации.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Техобъект корня оригинальной вариации технологии вариативной вариации технологии.</returns>
        Task<ITechObject> GetPrototypeTechnology(ITechObject variativeTechnology, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает техобъекты корней вариантов отталкивающихся от указанного объекта.
        /// </summary>
        /// <param name="prototypeTechnology">Техобъект корня оригинальной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Техобъекты всех вариантов построенных на основе указанной оригинальной вариации технологии</returns>
        Task<IReadOnlyList<ITechObject>> GetVariativeTechnologies(ITechObject prototypeTechnology, CancellationToken cancellationToken);

        /// <summary>
        /// Был ли ранее создан вариант на основе объекта.
        /// </summary>
        /// <param name="prototypeTechnology">Техобъект корня оригинальной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Был ли ранее создан вариант на основе указанного объекта</returns>
        Task<bool> HasVariativeTechnologies(ITechObject prototypeTechnology, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает оригинальный техобъект оригинальной вариации технологии для вариативного объекта оригинальной вариации технологии. 
        /// </summary>
        /// <param name="variativeTechnology">Техобъект вариативной вариации технологии, для объекта которой выполняется запрос.</param>
        /// <param name="variativeObj">Техобъект вариативной вариации технологии, для которого необходимо получить оригинальный техобъект оригинальной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Оригинальный техобъект оригинальной вариации технологии для указанного объекта вариативной вариации технологии.</returns>
        Task<ITechObject> GetOriginalObject(ITechObject variativeTechnology, ITechObject variativeObj, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает оригинальные техобъекты оригинальной вариации технологии для переданной коллекции объектов вариативной вариации технологии.
        /// </summary>
        /// <param name="variativeTechnologyId">Техобъект вариативной вариации технологии, для объекта которой выполняется запрос.</param>
        /// <param name="variativeObjects">Коллекция техобъектов вариативной вариации технологии, для которых необходимо получить оригинальные техобъекты оригинальной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Коллекция, в которой ключ - ид техобъекта вариативной вариации технологии, а значение- техобъект оригинальной вариации технологии, соответвующий ключу, или null, если по переданным параметрам невозможно найти значен.</returns>
        Task<Dictionary<int, ITechObject>> GetOriginalObjects(int variativeTechnologyId, IReadOnlyList<ITechObject> variativeObjects, CancellationToken cancellationToken);
        /// <summary>
        /// Возвращает оригинальные техобъекты оригинальной вариации технологии для переданной коллекции объектов вариативной вариации технологии.
        /// </summary>
        /// <param name="variativeTechnology">Техобъект вариативной вариации технологии, для объекта которой выполняется запрос.</param>
        /// <param name="variativeObjects">Коллекция техобъектов вариативной вариации технологии, для которых необходимо получить оригинальные техобъекты оригинальной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Коллекция, в которой ключ - ид техобъекта вариативной вариации технологии, а значение- техобъект оригинальной вариации технологии, соответвующий ключу, или null, если по переданным параметрам невозможно найти значен.</returns>
        Task<Dictionary<int, ITechObject>> GetOriginalObjects(ITechObject variativeTechnology, IReadOnlyList<ITechObject> variativeObjects, CancellationToken cancellationToken);

        /// <summary>
        /// Создает варианную вариацию технологии.
        /// </summary>
        /// <param name="prototypeTechnology"> Техобъект корня оригинальной вариации технологии.</param>
        /// <param name="dse">Техобъект техобъекта Варианта исполнения изделия в оригинальной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Созданный техобъект корня варианта вариации технологии</returns>
        Task<ITechObject> CreateVariativeTechnology(ITechObject prototypeTechnology, ITechObject dse, CancellationToken cancellationToken);


        /// <summary>
        /// Вносит изменение в связь вариативной цепочки изделия.
        /// </summary>
        /// <param name="link">Техобъект связи вариативной вариации изделия.</param>
        /// <param name="variativeTechnology">Техобъект корня вариативной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        Task<IReadOnlyList<ITechObjectsLink>> ChangeObjectInVariativeTechnology(ITechObjectsLink link, ITechObject variativeTechnology, CancellationToken cancellationToken);

        /// <summary>
        /// Исключает из вариативной вариации технологии связь вариативной вариации технологии.
        /// </summary>
        /// <param name="link">Техобъект связи вариативной вариации технологии.</param>
        /// <param name="variativeTechnology">Техобъект корня вариативной вариации технологии.</param>
        /// <param name="cancellationToken"></param>
        Task<IReadOnlyList<ITechObjectsLink>> ExcludeObjectInVariativeTechnology(ITechObjectsLink link, ITechObject variativeTechnology, CancellationToken cancellationToken);

        /// <summary>
        /// Восстанавливает из вариативной вариации технологии исключенную связь вариативной вариации технологии.
        /// </summary>
        /// <param name="link">Техобъект связи вариативной вариации технологии.</param>
        /// <param name="variativeTechnology">Техобъект корня вариативной вариации технологии.</param>
        /// <param name="isRecursive">Выполнить рекурсивное восстановление вариативной вариации технологии</param>
        /// <param name="cancellationToken"></param>
        Task<IReadOnlyList<ITechObjectsLink>> RestoreObjectInVariativeTechnology(ITechObjectsLink link, ITechObject variativeTechnology, bool isRecursive, CancellationToken cancellationToken);


        /// <summary>
        /// Добавляет болванку(шаблон) для последующего добавления вариативного объекта.
        /// </summary>
        /// <param name="technology">Техобъект вариативной вариации технологии.</param>
        /// <param name="parent">Родительский объект.</param>
        /// <param name="child">Дочерний объект.</param>
        /// <param name="linkType">Тип  связи.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Результат добавления вариативного объекта.</returns>
        /// <remarks>Техсвойства основываются на объекте или его техсвойства вычисляются самостоятельно на основе аргументов.</remarks>
        Task<TechObjectsLinkTemplatedCreationResult> AddChildObject(ITechObject technology, ITechObject parent, ITechObject child, ITechLinkType linkType, CancellationToken cancellationToken);

        /// <summary>
        /// Перемещает болванку(шаблон) в указанную вариативную вариацию технологии.
        /// </summary>
        /// <param name="technology">Техобъект вариативной вариации технологии.</param>
        /// <param name="parent">Родительский объект.</param>
        /// <param name="link">Техсвязь с перемещаемым объектом.</param>
        Task<TechObjectsLinkTemplatedCreationResult> AddMovingObject(ITechObject technology, ITechObject parent, ITechObjectsLink link, CancellationToken cancellationToken);

        /// <summary>
        /// Создает копию для вариативного объекта
        /// </summary>
        /// <param name="technology">Техобъект вариативной вариации технологии.</param>
        /// <param name="parent">Техобъект, к которому создается связь.</param>
        /// <param name="prototypeLink">Исходная связь.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Результат создания копии.</returns>
        Task<TechObjectTemplatedCopyResult> CreateCopy(ITechObject technology, ITechObject parent, ITechObjectsLink prototypeLink, CancellationToken cancellationToken);

        /// <summary>
        /// Создает новую версию для вариативного объекта.
        /// </summary>
        /// <param name="technology">Техобъект вариативной вариации технологии.</param>
        /// <param name="templatedType">Тип вариации.</param>
        /// <param name="obj">Исходный объект.</param>
        /// <param name="parentLink"></param>
        /// <param name="links"></param>
        /// <param name="rootVersionCreationType">Тип создаваемых версий объектов оригинальной и вариативной технологий.</param>
        /// <param name="versionCreationType">Тип создаваемых версий объектов в рамках выбраного типа вариации создаваемой версии корневого объекта.</param>
        /// <param name="versionSegmentIndexToIncrease"></param>
        /// <param name="cancellationToken"></param>
        /// <remarks>"RootVariativeVersionCreationType" применим только для объектов - шаблонов.</remarks>
        /// <returns>Результат создания версии.</returns>
        Task<VariativeVersionCreationResult> CreateVersion(ITechObject technology, TechTemplatedType templatedType, ITechObject obj, ITechObjectsLink parentLink, IReadOnlyList<ITechObjectsLink> links, int versionSegmentIndexToIncrease, RootVariativeVersionCreationType? rootVersionCreationType, VariativeVersionCreationType? versionCreationType, CancellationToken cancellationToken);

        /// <summary>
        /// Создает вариативную связь.
        /// </summary>
        /// <param name="technology">Техобъект вариативной вариации технологии.</param>
        /// <param name="object1">Первый объект.</param>
        /// <param name="object2">Второй объект.</param>
        /// <param name="linkType">Тип связи.</param>
        /// <param name="copyLink">Исходная связь.</param>
        /// <param name="copyAttributes">Атрибуты, для которых требуется заполнить значения.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Результат создания связи.</returns>
        /// <remarks>Техсвойства основываются на объекте или его техсвойства вычисляются самостоятельно на основе аргументов.</remarks>
        Task<TechObjectsLinkTemplatedCreationResult> CreateLink(ITechObject technology, ITechObject object1, ITechObject object2, ITechLinkType linkType, ITechObjectsLink copyLink, List<ITechObjectsLinkAttribute> copyAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет связь.
        /// </summary>
        /// <param name="technology">Техобъект версии вариативной вариации технологии.</param>
        /// <param name="link">Техобъект связи.</param>
        /// <param name="cancellationToken"></param>
        /// <remarks>Техсвойства основываются на объекте или его техсвойства вычисляются самостоятельно на основе аргументов.</remarks>
        Task DeleteLink(ITechObject technology, ITechObjectsLink link, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет связь в оригинальной вариации технологии, если она не распространяется на другие вариативные вариации технологии.
        /// </summary>
        /// <param name="prototypeTechnology">Техобъект вариативной вариации технологии.</param>
        /// <param name="link">Техобъект связи.</param>
        /// <param name="cancellationToken"></param>
        Task<TechObjectDeleteResultDto> DeleteObjectFromPrototypeTechnology(ITechObject prototypeTechnology, ITechObjectsLink link, CancellationToken cancellationToken);

        /// <summary>
        /// Получает Ид техсвязей, представляющих связи техсвязи, для которых в вариативных вариациях технологии внесены изменения.
        /// </summary>
        /// <param name="originalLink">Техобъект техсвязи в оригинальной вариации технологии</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Коллекция Ид техсвязей, которые представляют типы связей = "Связь", изменившихся во встречающихся с техсвязью, указанной в параметре метода, вариативных вариациях технологии.</returns>
        Task<IReadOnlyList<int>> GetChangedExternalObjectsLinksId(ITechObjectsLink originalLink, CancellationToken cancellationToken);

        /// <summary>
        /// Изменяет порядок связей в вариативной вариации.
        /// </summary>
        /// <param name="link">Техобъект техсвязи</param>
        /// <param name="targetLink">Техобъект корректируемой техсвязи</param>
        /// <param name="technology">Техобъект вариативной вариации технологии</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task ChangeLinkOrder(ITechObjectsLink link, ITechObjectsLink targetLink, ITechObject technology, CancellationToken cancellationToken);

        /// <summary>
        /// Получить статусы объекта исходя из переданной связи в зависимости от видов вариативной оболочки технологии.
        /// </summary>
        /// <param name="link">Техобъект техсвязи</param>
        /// <param name="variantsIds">Коллекция Ид вариантов</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<List<TechObjectStatesByVariantsDto>> GetObjectTemplatedStatesByVariants(ITechObjectsLink link, IReadOnlyList<int> variantsIds, CancellationToken cancellationToken);

        /// <summary>
        /// Нумеровать дочерние объекты в вариативной вариации
        /// </summary>
        /// <param name="prototypeTechnology"></param>
        /// <param name="parentObject"></param>
        /// <param name="filter"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<List<TechObjectsLinksRenumerateResult>> RenumerateChildrenInPrototypeTechnology(ITechObject prototypeTechnology, ITechObject parentObject, string filter, CancellationToken cancellationToken);

        /// <summary>
        /// Изменить количественную связь в вариативной вариации
        /// </summary>
        /// <param name="technology">Техобъект вариативной вариации технологии.</param>
        /// <param name="link"></param>
        /// <param name="minQuantity"></param>
        /// <param name="maxQuantity"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task ChangeLinkQuantity(ITechObject technology, ITechObjectsLink link, double minQuantity, double maxQuantity, CancellationToken cancellationToken);

        /// <summary>
        /// Изменить значение атрибута объекта в вариативной вариации.
        /// </summary>
        /// <param name="prototypeTechnology"></param>
        /// <param name="attribute"></param>
        /// <param name="complexValue"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task UpdateAttributeInPrototypeTechnology(ITechObject prototypeTechnology, ITechObjectAttribute attribute, ComplexValue complexValue, CancellationToken cancellationToken);

        /// <summary>
        /// Изменить значение атрибута связи в вариативной вариации.
        /// </summary>
        /// <param name="prototypeTechnology"></param>
        /// <param name="attribute"></param>
        /// <param name="complexValue"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task UpdateAttributeInPrototypeTechnology(ITechObject prototypeTechnology, ITechObjectsLinkAttribute attribute, ComplexValue complexValue, CancellationToken cancellationToken);

        /// <summary>
        /// Connects connectingTechnology to obj within the given technology and returns the
        /// resulting technological link. The order of the three object parameters matters:
        /// technology is the scope the change is made in, obj is the object being connected to, and
        /// connectingTechnology is the technology being attached. Swapping technology and
        /// connectingTechnology compiles without error, because both have the same type, so callers
        /// must pass them in the declared order. Like the other operations in this manager, the
        /// call is asynchronous and can be cancelled through cancellationToken.
        /// </summary>
        Task<ITechObjectsLink> ConnectTechnology(ITechObject technology, ITechObject obj, ITechObject connectingTechnology, CancellationToken cancellationToken);

        /// <summary>
        /// Adds a gathering inside the technology for obj, moving from sourceLink toward
        /// targetLink. targetGatheringPath is a single path of integer identifiers, whereas
        /// sourceGatheringPaths is a list of such paths, so one call can take several source paths
        /// and apply them to one target path. An empty sourceGatheringPaths gives the operation
        /// nothing to take from the source. gatheringActionType selects which gathering action is
        /// performed. linkType and linkAttributes describe the link that is created or used, and
        /// linkAttributes carries the attribute values to apply to it. targetLink and sourceLink
        /// have the same type, as do the path parameters, so the compiler does not catch arguments
        /// passed in the wrong order. The outcome is reported through AddGatheringResult rather
        /// than through a link return value, so callers read what was done from that result object.
        /// </summary>
        Task<AddGatheringResult> AddGathering(ITechObject technology, ITechObject obj, ITechObjectsLink targetLink, IReadOnlyList<int> targetGatheringPath, ITechObjectsLink sourceLink, IReadOnlyList<List<int>> sourceGatheringPaths, ITechLinkType linkType, GatheringActionType gatheringActionType, IReadOnlyList<ITechObjectsLinkAttribute> linkAttributes, CancellationToken cancellationToken);
    }
}
