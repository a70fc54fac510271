using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Отвечает за создание, удаление и получение объектов верификации.
    /// </summary>
    public interface ITechObjectsSource
    {
        /// <summary>
        /// Получает объект по его идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Техобъект или null, если объект не найден.</returns>
        Task<ITechObject> GetById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Получает список объектов по списку их идентификаторов.
        /// </summary>
        /// <param name="ids">Список идентификаторов.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Список техобъектов.</returns>
        Task<IReadOnlyList<ITechObject>> GetByIds(IEnumerable<int> ids, CancellationToken cancellationToken);

        /// <summary>
        /// Получает список объектов указанного типа имеющих имя.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Список техобъектов.</returns>
        Task<IReadOnlyList<ITechObject>> GetAllByType(ITechObjectType type, CancellationToken cancellationToken);

        /// <summary>
        /// Получает список объектов указанного типа, обладающих указанными значениями атрибутов.
        /// </summary>
        /// <param name="attributes">Набор пар "Имя атрибута"-"Строковое значение атрибута".</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Список техобъектов.</returns>
        Task<IReadOnlyList<ITechObject>> GetAllByType(ITechObjectType type, IEnumerable<(string, string)> attributes, CancellationToken cancellationToken);

        /// <summary>
        /// Получает список объектов указанных типов, имеющих имя.
        /// </summary>
        /// <param name="types"></param>
        /// <param name="name"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Список техобъектов, имеющих имя.</returns>
        Task<IReadOnlyList<ITechObject>> GetAllByTypes(IEnumerable<ITechObjectType> types, string name, CancellationToken cancellationToken);

        /// <summary>
        /// Создает объект указанного типа.
        /// </summary>
        /// <param name="type">Тип создаваемого объекта.</param>
        /// <param name="name">Устанавливаемое имя объекта.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Созданный объект.</returns>
        Task<ITechObject> Create(ITechObjectType type, string name, CancellationToken cancellationToken);

        /// <summary>
        /// Создает объект из шаблона.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="typesIds"></param>
        /// <param name="name"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ITechObject> CreateFromPolynom(string location, IReadOnlyList<int> typesIds, string name, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет данные объектов/связей из отображения.
        /// </summary>
        /// <param name="ids">Идентификаторы объектов/связей.</param>
        /// <param name="cancellationToken"></param>
        Task DeleteByIds(ICollection<int> ids, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет связь из отображения.
        /// </summary>
        /// <param name="link">Связь.</param>
        /// <param name="recursive">Признак рекурсивного удаления подчиненных объектов.</param>
        /// <param name="cancellationToken"></param>
        Task<TechObjectDeleteResultDto> Delete(ITechObjectsLink link, bool recursive, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет объект из отображения.
        /// </summary>
        /// <param name="objId">Идентификатор объекта.</param>
        /// <param name="recursive">Признак рекурсивного удаления связанных объектов. Будет работать, если одна из связей объекта - структурная, и объект является объектом 1.</param>
        /// <param name="cancellationToken"></param>
        Task<TechObjectDeleteResultDto> Delete(int objId, bool recursive, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет связи из отображения.
        /// </summary>
        /// <param name="links">Связи.</param>
        /// <param name="recursive">Признак рекурсивного удаления подчиненных объектов.</param>
        /// <param name="cancellationToken"></param>
        Task<IReadOnlyCollection<TechObjectDeleteResultDto>> Delete(IReadOnlyCollection<ITechObjectsLink> links, bool recursive, CancellationToken cancellationToken);

        /// <summary>
        /// Определяет, существует ли объект указанного типа с указанным именем.
        /// </summary>
        /// <param name="type">Тип объекта.</param>
        /// <param name="name">Имя объекта.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>True - если объект существует, иначе false.</returns>
        Task<bool> Exists(ITechObjectType type, string name, CancellationToken cancellationToken);

        /// <summary>
        /// Даёт возможность узнать, существуют ли объекты указанных типов с указанными именами.
        /// </summary>
        /// <param name="objectsNames"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>В массиве, последовательнов соотсветсивующем кортежам, даётся ответ в виде: True - если объект существует, иначе false.</returns>
        Task<bool[]> Exist((ITechObjectType type, string name)[] objectsNames, CancellationToken cancellationToken);

        /// <summary>
        /// Проверяет, можно ли создать объект указанного типа (используется для формирования списка объектов, доступных для создания).
        /// </summary>
        /// <param name="type">Техтип объекта.</param>
        /// <returns>True - если объект можно создать, иначе false.</returns>
        bool CanCreate(ITechObjectType type);

        /// <summary>
        /// Проверяет, можно ли удалить указанный объект.
        /// </summary>
        /// <param name="obj">Объект на удаление.</param>
        /// <returns>True - если объект можно удалить, иначе false.</returns>
        bool CanDelete(ITechObject obj);

        /// <summary>
        /// Создает копию для объекта.
        /// </summary>
        /// <param name="parent">Объект, к которому создается связь.</param>
        /// <param name="prototypeLink">Исходная связь.</param>
        /// <param name="recursive">Признак, указывающий на необходимось рекурсивного копирования.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Результат создания копии.</returns>
        Task<TechObjectCopyResult> CreateCopy(ITechObject parent, ITechObjectsLink prototypeLink, bool recursive, CancellationToken cancellationToken);

        /// <summary>
        /// Создает новую версию для объекта.
        /// </summary>
        /// <param name="obj">Исходный объект.</param>
        /// <param name="links"></param>
        /// <param name="versionSegmentIndexToIncrease"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Результат создания версии.</returns>
        Task<TechObjectCreateVersionResult> CreateVersion(ITechObject obj, IReadOnlyList<ITechObjectsLink> links, int versionSegmentIndexToIncrease, CancellationToken cancellationToken);

        /// <summary>
        /// Returns creation-action information for the objects whose identifiers are passed. The
        /// result is a read-only collection rather than a list, so the interface does not promise
        /// it matches the order of objectsIds or holds exactly one entry per identifier. Callers
        /// that need to pair results with input identifiers should match them by content, not by
        /// position. If objectsIds contains the same identifier twice, the contract does not say
        /// whether the result repeats it. The method takes a list of identifiers rather than a
        /// single id so that one call can serve a batch.
        /// </summary>
        Task<IReadOnlyCollection<TechObjectCreationActionInfoResult>> GetObjectsCreationActionInfo(IReadOnlyList<int> objectsIds, CancellationToken cancellationToken);
    }
}
