using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Репозиторий шаблонов отчёта
    /// </summary>
    public interface ITechReportTemplatesRepository
    {
        /// <summary>
        /// Возвращает информацию карточки шаблона отчета.
        /// </summary>
        /// <param name="entryId">Идентификатор карточки шаблона отчета</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Карточка шаблона отчета</returns>
        Task<ITechReportTemplatesRepositoryEntry> GetById(int entryId, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает информацию карточки шаблона отчета.
        /// </summary>
        /// <param name="entryKey">Ключ карточки шаблона отчета</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ITechReportTemplatesRepositoryEntry> GetByKey(Guid entryKey, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает информацию карточки шаблона отчета.
        /// </summary>
        /// <param name="entryName">Наименование карточки шаблона отчета</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ITechReportTemplatesRepositoryEntry> GetByName(string entryName, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает информацию всех карточек шаблонов отчета.
        /// </summary>
        /// <returns>Карточки всех шаблонов отчета</returns>
        Task<IReadOnlyList<ITechReportTemplatesRepositoryEntry>> GetAll(CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает информацию всех карточек шаблонов отчета и имя файла прикрепленного документа.
        /// </summary>
        /// <returns>Карточки всех шаблонов отчета и имя файла прикрепленного документа</returns>
        Task<IReadOnlyList<ITechReportTemplatesRepositoryEntryEx>> GetAllWithFileNames(CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает файл документа карточки шаблона отчета.
        /// </summary>
        /// <param name="entryId">Идентификатор карточки шаблона отчета</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Файл документа карточки шаблона отчета</returns>
        Task<byte[]> GetDocument(int entryId, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает файлы документов карточек шаблонов отчета.
        /// </summary>
        /// <param name="entryIds">Список идентификаторов карточек шаблонов отчета</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Архив, файлы документов карточек шаблона отчета(ов)</returns>
        Task<byte[]> GetDocuments(IEnumerable<int> entryIds, CancellationToken cancellationToken);

        /// <summary>
        /// Устанавливает файл документа карточки шаблона отчета.
        /// </summary>
        /// <param name="template">Объект карточки шаблона отчета</param>
        /// <param name="data">Файл документа карточки шаблона отчета</param>
        /// <param name="cancellationToken"></param>
        Task SetDocument(ITechObject template, byte[] data, CancellationToken cancellationToken);

        /// <summary>
        /// Обновляет информацию карточки шаблона отчета.
        /// </summary>
        /// <param name="template">Объект карточки шаблона отчета</param>
        /// <param name="entryDto">Обогащённая информация карточки</param>
        /// <param name="cancellationToken"></param>
        Task Update(ITechObject template, TechReportTemplatesRepositoryEntryDto entryDto, CancellationToken cancellationToken);

        /// <summary>
        /// Добавляет карточку шаблона отчета.
        /// </summary>
        /// <param name="entryDto">Обогащённая информация карточки</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Ид. карточки</returns>
        Task<int> Add(TechReportTemplatesRepositoryEntryDto entryDto, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает информацию всех карточек шаблонов отчета пакета шаблонов отчёта.
        /// </summary>
        /// <param name="templatesPackageId">Идентификатор объекта пакета шаблонов отчета.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Карточки всех шаблонов отчета пакета шаблонов отчёта</returns>
        Task<IReadOnlyList<ITechReportTemplatesRepositoryEntry>> GetTemplatesPackageItems(int templatesPackageId, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Карточка репозитория шаблонов
    /// </summary>
    public interface ITechReportTemplatesRepositoryEntry
    {
        /// <summary>
        /// Идентификатор карточки
        /// </summary>
        int Id
        {
            // Integer identifier of the card. GetById, GetDocument, GetDocuments and
            // GetTemplatesPackageItems look entries up by this value, and Add returns a value of
            // the same kind. It is separate from Key, which is the Guid that GetByKey and
            // ITechReportTemplateLink.Key use. Code that stores a reference to a template must
            // stay consistent about which of the two it keeps, because an int id cannot be passed
            // to GetByKey and a Guid cannot be passed to GetById.
            get;
        }

        /// <summary>
        /// Ключ
        /// </summary>
        Guid Key { get; }

        /// <summary>
        /// Наименование
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Применимость
        /// </summary>
        bool IsApplicable { get; }

        /// <summary>
        /// Операционный отчёт
        /// </summary>
        bool IsOperational { get; }

        /// <summary>
        /// Код
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Наименование отчета
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Форма
        /// </summary>
        string Form { get; }

        /// <summary>
        /// Стандарт
        /// </summary>
        string Standard { get; }

        /// <inheritdoc />
        TechReportTemplatesRepositoryEntryDto ToDto();
    }

    /// <inheritdoc />
    public interface ITechReportTemplatesRepositoryEntryEx : ITechReportTemplatesRepositoryEntry
    {
        /// <summary>
        /// Имя файла
        /// </summary>
        string FileName { get; }

        /// <inheritdoc />
        TechReportTemplatesRepositoryEntryDtoEx ToDto();
    }
}
