using Welletec.Vertical.Loodsman;
using System.Collections.Concurrent;
using System.Text.Json;

namespace Welletec.Vertical.Core.Loodsman.Documentation;

/// <summary>
/// Repository of technological document templates, stored as objects of type
/// _REPORTS_TEMPLATE_TYPE. Template files are recognised by the .vrp extension, compared
/// case-insensitively. Bounded parallel loads use Globals.BatchSize as the semaphore limit.
/// </summary>
internal class TechReportTemplatesRepository : ITechReportTemplatesRepository
{
    #region Поля

    private readonly TechDataRepository _Repository;

    /// <summary>
    /// Fields marked [TechConstant] are passed to FillConstantFieldsValues in the constructor,
    /// which runs after these initializers. The literals here are what the fields hold before that
    /// call.
    /// </summary>
    [TechConstant]
    private readonly string _REPORTS_TEMPLATE_TYPE = "Шаблон ТД";
    [TechConstant]
    private readonly string _REPORTS_TEMPLATE_KEY_ATTR = "Ключ шаблона ТД";
    [TechConstant]
    private readonly string _REPORTS_TEMPLATES_SET_TYPE = "Комплект шаблонов ТД";
    [TechConstant]
    private readonly string _REPORTS_TEMPLATES_SET_ITEMS_LINK_TYPE = "Состоит из ...";

    #endregion


    #region Конструктор

    /// <summary>
    /// The null check must come before loading the constants, because that call dereferences
    /// _Repository.Model.
    /// </summary>
    public TechReportTemplatesRepository(TechDataRepository repository)
    {
        // проверка
        _Repository = repository ?? throw new ArgumentNullException(nameof(repository));

        // загрузка констант
        _Repository.Model.Constants.FillConstantFieldsValues(this);
    }

    #endregion


    #region Методы

    /// <inheritdoc cref="ITechReportTemplatesRepository.Add(TechReportTemplatesRepositoryEntryDto, CancellationToken)"/>
    public async Task<int> Add(TechReportTemplatesRepositoryEntryDto entryDto,
        CancellationToken cancellationToken = default)
    {
        // проверка
        if (entryDto is null)
            throw new ArgumentNullException(nameof(entryDto));

        // поиск типа объекта
        var template_type = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_TEMPLATE_TYPE);
        // Nothing has been created yet, so a model without this type fails before any object
        // exists.
        if (template_type is null)
            throw new InvalidOperationException(string.Format(Resources.NotFoundObjectType, _REPORTS_TEMPLATE_TYPE));

        // генерация ключа, если не указан
        if (entryDto.Key == Guid.Empty)
            entryDto.Key = Guid.NewGuid();

        // создание объекта
        var repositoryEntryObject = await _Repository.Objects.Create(template_type, entryDto.Name, cancellationToken);

        // сохранение свойств
        await TechReportTemplatesRepositoryEntry.Load(repositoryEntryObject, new List<GetAttributeValues2Dto>())
            .Save(repositoryEntryObject, entryDto, cancellationToken);

        // This returns the object id, not the template key.
        return repositoryEntryObject.Id;
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetAll(CancellationToken)"/>
    public async Task<IReadOnlyList<TechReportTemplatesRepositoryEntry>> GetAll(
        CancellationToken cancellationToken = default)
    {
        // поиск типа объекта
        var template_type = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_TEMPLATE_TYPE);
        if (template_type is null)
            throw new InvalidOperationException(string.Format(Resources.NotFoundObjectType, _REPORTS_TEMPLATE_TYPE));

        // получение всех шаблонов ТД
        var templates = await _Repository.Objects.GetAllByType(template_type, cancellationToken);
        // No templates yields an empty list, never null.
        if (templates is null || !templates.Any())
            return new List<TechReportTemplatesRepositoryEntry>();

        // потокобезопасная коллекция шаблонов ТД
        var result = new ConcurrentBag<TechReportTemplatesRepositoryEntry>();

        // используемые задачи
        var tasks = new List<Task>();

        // ограничение количества одновременных задач
        var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);

        // для каждого шаблона ТД
        foreach (var template in templates)
        {
            // захват семафора
            await semaphore.WaitAsync();

            // запуск задачи
            var task = Task
                .Run(async () =>
                {
                    // Any load error is swallowed, so that template is simply missing from the
                    // result. The semaphore is released in ContinueWith, which runs whatever the
                    // task's outcome. The bag is unordered, so the final sort by Name fixes the
                    // output order.
                    try
                    {
                        // загрузка шаблона ТД
                        var en = await TechReportTemplatesRepositoryEntry.Load(template, cancellationToken);

                        // добавление шаблона ТД в коллекцию
                        result.Add(en);
                    }
                    catch
                    {
                        // игнорирование ошибок
                    }
                })
                .ContinueWith(_ =>
                {
                    // освобождение семафора
                    semaphore.Release();
                });

            // добавление задачи в список
            tasks.Add(task);
        }

        // ожидание завершения всех задач
        await Task.WhenAll(tasks);

        // упорядочивание и возврат коллекции шаблонов ТД
        return result.OrderBy(entry => entry.Name).ToList();
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetAllWithFileNames(CancellationToken)"/>
    public async Task<IReadOnlyList<TechReportTemplatesRepositoryEntryEx>> GetAllWithFileNames(
        CancellationToken cancellationToken = default)
    {
        // поиск типа объекта
        var template_type = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_TEMPLATE_TYPE);
        if (template_type is null)
            throw new InvalidOperationException(string.Format(Resources.NotFoundObjectType, _REPORTS_TEMPLATE_TYPE));

        // получение всех шаблонов ТД
        var templates = await _Repository.Objects.GetAllByType(template_type, cancellationToken);
        // No templates yields an empty list before the file-name request is made.
        if (templates is null || !templates.Any())
            return new List<TechReportTemplatesRepositoryEntryEx>();

        // потокобезопасная коллекция шаблонов ТД
        var result = new ConcurrentBag<TechReportTemplatesRepositoryEntryEx>();

        // используемые задачи
        var tasks = new List<Task>();

        // ограничение количества одновременных задач
        var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);

        // имена файлов шаблонов
        var templatesDict = await GetTemplateFileNamesDictionary(templates, cancellationToken);

        // для каждого шаблона ТД
        foreach (var template in templates)
        {
            // захват семафора
            await semaphore.WaitAsync(cancellationToken);

            // запуск задачи
            var task = Task
                .Run(async () =>
                {
                    // Unlike GetAll, there is no catch here. One failed load faults its task,
                    // Task.WhenAll rethrows, and the whole call fails. The finally still releases
                    // the semaphore. fileName is null when the template has no .vrp file.
                    try
                    {
                        // получение имени файла шаблона
                        templatesDict.TryGetValue(template.Id, out var fileName);

                        // загрузка шаблона ТД
                        var en = await TechReportTemplatesRepositoryEntryEx.Load(template, fileName, cancellationToken);
                        // Tasks add concurrently, which is why the result is a ConcurrentBag.
                        result.Add(en);
                    }
                    finally
                    {
                        // освобождение семафора
                        semaphore.Release();
                    }
                }, cancellationToken);

            // добавление задачи в список
            tasks.Add(task);
        }

        // ожидание завершения всех задач
        await Task.WhenAll(tasks);

        // упорядочивание и возврат коллекции шаблонов ТД
        return result.OrderBy(entry => entry.Name).ToList();
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetById(int, CancellationToken)"/>
    public async Task<TechReportTemplatesRepositoryEntry?> GetById(int entryId,
        CancellationToken cancellationToken = default)
    {
        // поиск объекта по идентификатору
        var template_object = await _Repository.Objects.GetById(entryId, cancellationToken);

        // если не найден или не тот тип, то ничего не вернем
        if (template_object is null || !template_object.IsInstanceOf(_REPORTS_TEMPLATE_TYPE))
            return null;

        // Reached only for an existing object of the template type. A missing id or a different
        // type gives null.
        return await TechReportTemplatesRepositoryEntry.Load(template_object, cancellationToken);
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetByKey(Guid, CancellationToken)"/>
    public async Task<TechReportTemplatesRepositoryEntry?> GetByKey(Guid entryKey,
        CancellationToken cancellationToken = default)
    {
        // поиск типа объекта
        var template_type = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_TEMPLATE_TYPE);
        if (template_type is null)
            throw new InvalidOperationException(string.Format(Resources.NotFoundObjectType, _REPORTS_TEMPLATE_TYPE));

        // поиск объекта по строковому представлению значения по умолчанию GUID ключа
        var template_objects = await _Repository.Objects.GetAllByType(template_type, 
        [
            new(_REPORTS_TEMPLATE_KEY_ATTR, entryKey.ToString("n"))
        ], cancellationToken);

        // The key attribute is searched with entryKey.ToString("n"): 32 hex digits without
        // hyphens, e.g. 0f8fad5bd9cb469fa16570867728950e. If nothing matches, null is returned,
        // not an exception.
        if (template_objects is null || !template_objects.Any())
            return null;

        // Only the first match is loaded, even if several objects carry the same key.
        try
        {
            // загрузка объекта
            return await TechReportTemplatesRepositoryEntry.Load(template_objects.First(), cancellationToken);
        }
        // не удалось загрузить объект
        catch (LoodsmanClientException loodsmanClientException)
        {
            // Both catch branches rethrow as InvalidOperationException, so callers see only that
            // type. The general branch also catches cancellation.
            throw new InvalidOperationException(string.Format(Resources.ReportTemplateNotLoaded, entryKey.ToString("n")) +
                " " + GetLoodsmanExceptionMessage(loodsmanClientException));
        }
        catch (Exception exception)
        {
            throw new InvalidOperationException(string.Format(Resources.ReportTemplateNotLoaded, entryKey.ToString("n")) +
                " " + exception.Message);
        }
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetByName(string, CancellationToken)"/>
    public async Task<TechReportTemplatesRepositoryEntry?> GetByName(string entryName,
        CancellationToken cancellationToken = default)
    {
        // проверка
        if (string.IsNullOrEmpty(entryName))
            throw new ArgumentException(Resources.TemplateNameIsEmpty, nameof(entryName));

        // поиск типа объекта
        var template_type = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_TEMPLATE_TYPE);
        if (template_type is null)
            throw new InvalidOperationException(string.Format(Resources.NotFoundObjectType, _REPORTS_TEMPLATE_TYPE));

        // поиск объекта по имени
        var template_objects = await _Repository.Objects.GetAllByTypes([template_type], entryName, cancellationToken);
        if (template_objects is null || !template_objects.Any())
            return null;

        // Only the first object returned for the name is loaded.
        try
        {
            // загрузка объекта
            return await TechReportTemplatesRepositoryEntry.Load(template_objects.First(), cancellationToken);
        }
        // не удалось загрузить объект
        catch (LoodsmanClientException loodsmanClientException)
        {
            // Same wrapping as in GetByKey: every load failure leaves as InvalidOperationException
            // carrying the name.
            throw new InvalidOperationException(string.Format(Resources.ReportTemplateNotLoaded, entryName) +
                " " + GetLoodsmanExceptionMessage(loodsmanClientException));
        }
        catch (Exception exception)
        {
            throw new InvalidOperationException(string.Format(Resources.ReportTemplateNotLoaded, entryName) +
                " " + exception.Message);
        }
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetDocument(int, CancellationToken)"/>
    public async Task<byte[]?> GetDocument(int entryId, CancellationToken cancellationToken = default)
    {
        // поиск объекта по идентификатору
        var template_object = await _Repository.Objects.GetById(entryId, cancellationToken);
        // если не найден или не тот тип, то ничего не вернем
        if (template_object is null || !template_object.IsInstanceOf(_REPORTS_TEMPLATE_TYPE))
            return null;

        // получение файлов
        var files = await template_object.Files.GetAll(cancellationToken);

        // файл, относящийся к шаблону ТД
        var file = files?.FirstOrDefault(f => IsTemplateFileName(f.Name));
        // Only the extension is checked here. The first .vrp file in the returned order is used,
        // whatever its name. Null is returned when the object has none.
        if (file is null)
            return null;

        return await file.GetContent(cancellationToken);
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetDocuments(IEnumerable{int}, CancellationToken)"/>
    public async Task<byte[]?> GetDocuments(IEnumerable<int> entryIds, CancellationToken cancellationToken = default)
    {
        // поиск объектов по идентификаторам
        var templates = await _Repository.Objects.GetByIds(entryIds, cancellationToken);
        // If none of the ids resolve, null is returned rather than an empty array.
        if (templates is null || !templates.Any())
            return null;

        // файлы для выгрузки
        var dtos = new List<DownloadAllFilesInputDto>();

        // имена файлов шаблонов
        var templatesDict = await GetTemplateFileNamesDictionary(templates, cancellationToken);

        // для каждого шаблона ТД
        foreach (var template in templates)
        {
            // получение имени файла шаблона
            templatesDict.TryGetValue(template.Id, out var templateFileName);

            // если файл не найден, то пропускаем шаблон
            if (string.IsNullOrEmpty(templateFileName))
                continue;

            // новый объект
            var dto = new DownloadAllFilesInputDto
            {
                TypeName = _REPORTS_TEMPLATE_TYPE,
                ProductName = template.Name,
                VersionNumber = string.Empty,
                FileName = templateFileName
            };

            // Templates without a .vrp file were skipped above, so every DTO names an existing
            // file.
            dtos.Add(dto);
        }

        // All collected files are requested in a single call, and its FileContents is returned as
        // one byte array.
        var result = await _Repository.LoodsmanClient.Pdm.DownloadAllFilesAsync(dtos, cancellationToken);

        return result.FileContents;
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.SetDocument(ITechObject, byte[], CancellationToken)"/>
    public async Task SetDocument(ITechObject template, byte[] data, CancellationToken cancellationToken = default)
    {
        // проверка
        if (template is null)
            throw new ArgumentNullException(nameof(template));

        try
        {
            // получение файлов шаблона
            var existingFiles = await template.Files.GetAll(cancellationToken);

            // замена существующего файла либо добавление нового
            var existingTemplateFile =
                // если в объекте есть файл с именем (которое должно быть, но у кого-то почему-то может и не быть),
                // то он считается файлом шаблона
                existingFiles?.FirstOrDefault(f => string.Equals(f.Name, template.Name + ".vrp", StringComparison.InvariantCultureIgnoreCase))
                // если нет файла с именем, то файлом шаблона считается файл с расширением vrp
                ?? existingFiles?.FirstOrDefault(f => string.Equals(Path.GetExtension(f.Name), ".vrp", StringComparison.InvariantCultureIgnoreCase));
            // Lookup order: first an exact "<Name>.vrp" match, then any .vrp file. For a template
            // named "Card", "card.VRP" matches the first rule. When neither exists, a new file
            // named "Card.vrp" is added, with both dates set to local DateTime.Now.
            if (existingTemplateFile is null)
            {
                // добавление файла
                var dto = new TechObjectFileDto
                {
                    // наименование
                    Name = template.Name + ".vrp",
                    // дата создания
                    CreationDate = DateTime.Now,
                    // дата изменения
                    ModificationDate = DateTime.Now
                };

                await template.Files.Add(dto, data, cancellationToken);
            }
            else
                // существующий файл
                await template.Files.Replace(existingTemplateFile, data, cancellationToken);
        }
        catch (LoodsmanClientException)
        {
            // Client and repository exceptions pass through unchanged. Every other exception is
            // wrapped with FailedToReplaceFile. These catches must stay ahead of catch
            // (Exception), or these types would be wrapped too.
            throw;
        }
        catch (TechDataRepositoryException)
        {
            throw;
        }
        catch (Exception exception)
        {
            throw new InvalidOperationException(Resources.FailedToReplaceFile + Environment.NewLine + exception.Message);
        }
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.Update(ITechObject, TechReportTemplatesRepositoryEntryDto, CancellationToken)"/>
    public async Task Update(ITechObject template, TechReportTemplatesRepositoryEntryDto entryDto,
        CancellationToken cancellationToken = default)
    {
        // проверка
        if (template is null)
            throw new ArgumentNullException(nameof(template));

        if (entryDto is null)
            throw new ArgumentNullException(nameof(entryDto));

        // сохранение свойств
        await TechReportTemplatesRepositoryEntry.Load(template, new List<GetAttributeValues2Dto>())
            .Save(template, entryDto, cancellationToken);
    }


    /// <inheritdoc cref="ITechReportTemplatesRepository.GetTemplatesPackageItems(int, CancellationToken)"/>
    public async Task<IReadOnlyList<ITechReportTemplatesRepositoryEntry>> GetTemplatesPackageItems(int templatesPackageId, 
        CancellationToken cancellationToken = default)
    {
        // загрузка объекта по идентификатору
        var templatesPackage = await _Repository.Objects.GetById(templatesPackageId, cancellationToken);

        // если не найден или не тот тип, то ничего не вернем
        if (templatesPackage is null || !templatesPackage.IsInstanceOf(_REPORTS_TEMPLATES_SET_TYPE))
            throw new Welletec.NotFoundException(Resources.NotFoundTemplatesPackageById);

        // поиск указанных шаблонов в комплекте
        var links = await templatesPackage.Links.Find(_REPORTS_TEMPLATES_SET_ITEMS_LINK_TYPE,
            TechObjectsTypesLinkDirection.Forward, _REPORTS_TEMPLATE_TYPE, cancellationToken);

        // если ничего не найдено, возвращаем пустой список
        if (!links.Any())
            return new List<ITechReportTemplatesRepositoryEntry>();

        // сортировка связей по порядку
        var links_copy = _Repository.BatchOperations.SortLinks(links, null);

        // загрузка объектов
        var result = links_copy
            .Select(link => new object[] { link.Object2, null! })
            .ToArray();

        // выполняемые задачи
        var tasks = new List<Task>();

        // ограничение количества одновременных задач
        var semaphore = new SemaphoreSlim(Globals.BatchSize, Globals.BatchSize);

        // для каждого шаблона ТД
        foreach (var tuple in result)
        {
            // захват семафора
            await semaphore.WaitAsync(cancellationToken);

            // запуск задачи
            var task = Task
                .Run(async () =>
                {
                    // Each task writes only its own slot, tuple[1], so the array needs no lock. A
                    // failed load leaves the slot null and the error is swallowed. The semaphore
                    // is released in finally, so the loop never blocks on a failed task; a task
                    // that never starts, the token being cancelled, releases nothing, so the wait
                    // above takes the token.
                    try
                    {
                        tuple[1] = await TechReportTemplatesRepositoryEntry.Load((tuple[0] as ITechObject)!, cancellationToken);
                    }
                    catch
                    {
                        // игнорирование ошибок
                    }
                    finally
                    {
                        // освобождение семафора
                        semaphore.Release();
                    }
                }, cancellationToken);

            // добавление задачи в список
            tasks.Add(task);
        }

        // ожидание завершения всех задач
        await Task.WhenAll(tasks);

        // The result array was built in SortLinks order and tasks fill it in place, so this order
        // survives the parallel loads. Slots left null by failed loads are dropped.
        return result
            .Where(tuple => tuple[1] is ITechReportTemplatesRepositoryEntry)
            .Select(tuple => (ITechReportTemplatesRepositoryEntry)tuple[1])
            .ToList();
    }


    /// <summary>
    /// Содержит ли файл с указанным именем шаблон технологического документа.
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    private bool IsTemplateFileName(string fileName) =>
        string.Equals(Path.GetExtension(fileName), ".vrp", StringComparison.InvariantCultureIgnoreCase);


    /// <summary>
    /// Получить Имена файлов шаблонов ТД, содержащихся в указанных объектах.
    /// </summary>
    /// <param name="templates">Объекты</param>
    /// <param name="cancellationToken">Токен отмены асинхронной задачи</param>
    /// <returns>Словарь (идентификатор объекта-шаблона, имя файла шаблона ТД)</returns>
    private async Task<Dictionary<int, string>> GetTemplateFileNamesDictionary(IReadOnlyList<ITechObject> templates,
        CancellationToken cancellationToken = default)
    {
        // словарь
        var result = new Dictionary<int, string>();

        // запрос информации о версиях объектов
        var inputDtos = templates.Select(template => new GetInfoAboutVersionsMode7InputDto
        {
            TypeName = _REPORTS_TEMPLATE_TYPE,
            ProductName = template.Name,
            VersionNumber = string.Empty,
            VersionId = 0
        });

        // выходные параметры
        var responses = await _Repository.LoodsmanClient.ObjectInfo.GetInfoAboutVersionsMode7Async(inputDtos, cancellationToken);

        // для каждого шаблона ТД
        for (var i = 0; i < templates.Count; i++)
        {
            // Responses are matched to templates by index. This relies on
            // GetInfoAboutVersionsMode7Async returning one response per input, in input order.
            var template = templates[i];
            // Takes the name of the first .vrp file in the response, or null when the response has
            // none.
            var templateFileName = responses[i].FileInfoCollection.FirstOrDefault(f => IsTemplateFileName(f.Name))?.Name;

            // Null is stored when a template has no .vrp file; the ! only silences the compiler.
            // Every template id gets an entry, so callers must check the value, not the key. A
            // repeated id overwrites its entry instead of throwing.
            result[template.Id] = templateFileName!;
        }

        return result;
    }


    /// <summary>
    /// Получить сообщение для пользователя для <see cref="LoodsmanClientException"/>.
    /// </summary>
    /// <param name="loodsmanClientException"><see cref="LoodsmanClientException"/></param>
    /// <returns></returns>
    private string GetLoodsmanExceptionMessage(LoodsmanClientException loodsmanClientException)
    {
        if (loodsmanClientException is null)
            return string.Empty;

        // JsonDocument.Parse throws JsonException when Message is not valid JSON.
        var document = JsonDocument.Parse(loodsmanClientException.Message);

        if (document.RootElement.ValueKind == JsonValueKind.Object)
        {
            // "title" takes precedence over "detail". Either one yields an empty string when its
            // value is JSON null.
            if (document.RootElement.TryGetProperty("title", out var title))
                return title.GetString() ?? string.Empty;

            if (document.RootElement.TryGetProperty("detail", out var detail))
                return detail.GetString() ?? string.Empty;
        }

        // Reached when the root is not an object or has neither property.
        return loodsmanClientException.Response;
    }

    #region ITechReportTemplatesRepository

    async Task<int> ITechReportTemplatesRepository.Add(TechReportTemplatesRepositoryEntryDto entryDto, CancellationToken cancellationToken)
    {
        return await Add(entryDto, cancellationToken);
    }

    /// <summary>
    /// The explicit interface members forward to the public methods. The public methods return
    /// concrete entry types, while the interface returns interface types. Awaiting and returning
    /// converts between them, because Task&lt;T&gt; itself is not covariant.
    /// </summary>
    async Task<IReadOnlyList<ITechReportTemplatesRepositoryEntry>> ITechReportTemplatesRepository.GetAll(CancellationToken cancellationToken)
    {
        return await GetAll(cancellationToken);
    }

    async Task<IReadOnlyList<ITechReportTemplatesRepositoryEntryEx>> ITechReportTemplatesRepository.GetAllWithFileNames(CancellationToken cancellationToken)
    {
        return await GetAllWithFileNames(cancellationToken);
    }

    async Task<ITechReportTemplatesRepositoryEntry?> ITechReportTemplatesRepository.GetById(int entryId, CancellationToken cancellationToken)
    {
        return await GetById(entryId, cancellationToken);
    }

    async Task<ITechReportTemplatesRepositoryEntry?> ITechReportTemplatesRepository.GetByKey(Guid entryKey, CancellationToken cancellationToken)
    {
        return await GetByKey(entryKey, cancellationToken);
    }

    async Task<ITechReportTemplatesRepositoryEntry?> ITechReportTemplatesRepository.GetByName(string entryName, CancellationToken cancellationToken)
    {
        return await GetByName(entryName, cancellationToken);
    }

    async Task<byte[]?> ITechReportTemplatesRepository.GetDocument(int entryId, CancellationToken cancellationToken)
    {
        return await GetDocument(entryId, cancellationToken);
    }

    async Task<byte[]?> ITechReportTemplatesRepository.GetDocuments(IEnumerable<int> entryIds, CancellationToken cancellationToken)
    {
        return await GetDocuments(entryIds, cancellationToken);
    }

    async Task ITechReportTemplatesRepository.SetDocument(ITechObject template, byte[] data, CancellationToken cancellationToken)
    {
        await SetDocument(template, data, cancellationToken);
    }

    async Task ITechReportTemplatesRepository.Update(ITechObject template, TechReportTemplatesRepositoryEntryDto entryDto, CancellationToken cancellationToken)
    {
        await Update(template, entryDto, cancellationToken);
    }

    async Task<IReadOnlyList<ITechReportTemplatesRepositoryEntry>> ITechReportTemplatesRepository.GetTemplatesPackageItems(int templatesPackageId,
        CancellationToken cancellationToken)
    {
        return await GetTemplatesPackageItems(templatesPackageId, cancellationToken);
    }

    #endregion

    #endregion
}
