namespace Welletec.Vertical.Core;

using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Менеджер управления действиями с документацией.
/// </summary>
public interface ITechDocumentationManager
{
    /// <summary>
    /// Репозиторий отчётов.
    /// </summary>
    ITechReportTemplatesRepository TemplatesRepository { get; }

    /// <summary>
    /// Возвращает параметры комплекта, которые хранятся в переданном объекте.
    /// </summary>
    /// <param name="documentsPackage">Объект, определяющий комплект документов.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Параметры комплекта документов.</returns>
    Task<ITechDocumentsPackageParameters> GetDocumentsPackageParameters(ITechObject documentsPackage, CancellationToken cancellationToken);

    /// <summary>
    /// Обновляет параметры комплекта, которые хранятся в переданном объекте.
    /// </summary>
    /// <param name="documentsPackage">Объект, определяющий комплект документов.</param>
    /// <param name="parameters">Параметры, которые необходимо сохранить.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Задача.</returns>
    Task UpdateDocumentsPackageParameters(ITechObject documentsPackage, TechDocumentsPackageParametersDto parameters, CancellationToken cancellationToken);

    /// <summary>
    /// Ищет карту регистрации по указанным параметрам.
    /// </summary>
    /// <param name="package">Объект пакета с документацией.</param>
    /// <param name="templateKey">Ключ шаблона документа.</param>
    /// <param name="mainObjectFamilyId">Семейство типов основного объекта.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Карта регистрации.</returns>
    Task<ITechObject> FindRegistrationCard(ITechObject package, Guid templateKey, int mainObjectFamilyId, CancellationToken cancellationToken);

    /// <summary>
    /// Создаёт карту регистрации с нумерацией децимального обозначения.
    /// </summary>
    /// <param name="package">Объект пакета с документацией.</param>
    /// <param name="cardParameters">Параметры для создания карты регистрации.</param>
    /// <param name="designationPrefix">Префикс для децимального обозначения.</param>
    /// <param name="documentCharacteristics">Характеристики документа (обозначаются соответствующими формами МС).</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Карта регистрации.</returns>
    Task<ITechObject> CreateNumeratedRegistrationCard(ITechObject package, TechRegistrationCardParametersDto cardParameters,
        string designationPrefix, string documentCharacteristics, CancellationToken cancellationToken);

    /// <summary>
    /// Создаёт карту регистрации с указанным децимальным обозначением.
    /// </summary>
    /// <param name="package">Объект пакета с документацией.</param>
    /// <param name="cardParameters">Параметры для создания карты регистрации.</param>
    /// <param name="documentDesignation">Децимальное обозначение.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Карта регистрации.</returns>
    Task<ITechObject> CreateRegistrationCard(ITechObject package, TechRegistrationCardParametersDto cardParameters,
        string documentDesignation, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает технологию основного объекта пакета документации.
    /// </summary>
    /// <param name="package">Пакет документации.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Технология основного объекта пакета документации.</returns>
    Task<ITechObject> GetDocumentsPackageTechnology(ITechObject package, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает содержимое последней версии файла "основная надпись" указанного объекта.
    /// </summary>
    /// <param name="documentsPackage">Объект для которого необходимо получить последние сохранённые файлы основных надписей.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>
    /// Содержимое файла "основная надпись", или null, если такого файла не существует.
    /// </returns>
    Task<byte[]> GetLastEssentials(ITechObject documentsPackage, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает главный объект переданного объекта для документооборота.
    /// </summary>
    /// <param name="technology">Технология, в проекте которой необходимо найти главный объект документооборота.</param>
    /// <param name="familyId">Идентификатор семейства, объекты которой может быть необходимо найти.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Главный объект для указанной технологии. Может быть не найден, при этом метод вернёт null. Если объект не имеет подходящих объектов, метод также вернёт null.</returns>
    /// <remarks>
    /// Метод определяет главный объект для указанного объекта, определяя объекты, связанные с ним связью, имеющей признак =Основной= в поле группы. Если для указанного объекта таких не найдено, метод просматривает все главные объекты для всех потомков указанного объекта. Найденные объекты фильтруются по идентификатору семейства.
    /// </remarks>
    Task<ITechObject> FindMainObject(ITechObject technology, int familyId, CancellationToken cancellationToken);
}
