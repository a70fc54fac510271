using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;

using Welletec.ComplexValues;
using Welletec.Vertical.Core;
using Welletec.Vertical.Loodsman;
using Welletec.Vertical.Reports;
using Welletec.Vertical.Reports.Builder;
using Welletec.Vertical.Web.Administration;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Процессор обозначений для исполнений комплекта документов ТД.
    /// </summary>
    internal class DocumentsDesignationsProcessor
    {
        /// <summary>
        /// The package whose parameters and card links every method reads and changes; it is never
        /// null after construction.
        /// </summary>
        private readonly ITechObject _Package;       // Контейнер документации
        /// <summary>
        /// Taken from the package in the constructor, so all lookups, creations and deletions go
        /// through the package's own repository.
        /// </summary>
        private readonly ITechDataRepository _Repository;
        /// <summary>
        /// Resolved by name in EnsureEnvironment; it stays null until the constructor has run that
        /// check.
        /// </summary>
        private ITechLinkType _CardLinkType;
        /// <summary>
        /// Resolved by name in EnsureEnvironment and used for the create-permission, templated-type
        /// and existence checks.
        /// </summary>
        private ITechObjectType _CardType;

        /// <summary>
        /// Name of the link type joining the package to its registration cards; used both to find
        /// cards and to test whether a card is still referenced.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_REGISTRATION_CARD_LINK_TYPE = "Регистрация документа ТД";
        /// <summary>
        /// Name of the registration card object type, resolved to _CardType and used to filter the
        /// package's links.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_REGISTRATION_CARD_TYPE = "Регистрационная карточка документа ТД";
        /// <summary>
        /// Attribute whose string value forms the second part of the code returned by
        /// GetTechnologyCode.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_TECHNOLOGY_EXEC_TYPE_ATTR = "Код вида ТП по методу выполнения";
        /// <summary>
        /// Attribute whose string value forms the first part of the code returned by
        /// GetTechnologyCode.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_TECHNOLOGY_TYPE_ATTR = "Код вида ТП по организации";
        /// <summary>
        /// Semicolon-separated template types that RenamePackage treats as title documents,
        /// compared without regard to case.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_TITLE_DOCUMENT_TYPES = "ТЛ;МК;КТП;КТТП";

        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
        [TechConstant]
        private readonly string _COMMON_WORKSHOP_TYPE = string.Empty;

        /// <summary>
        /// Конструктор процессора обозначений для исполнений комплекта документов ТД.
        /// </summary>
        /// <param name="package">Объект пакета документов ТД <see cref="ITechObject"/>.</param>
        /// <exception cref="ArgumentNullException">Будет выброшено ислкючение, если значение <paramref name="package"/> равно <c>null</c>.</exception>
        public DocumentsDesignationsProcessor(ITechObject package)
        {
            // A null package is rejected before any repository access, since every later step
            // dereferences it.
            _Package = package ?? throw new ArgumentNullException(nameof(package));

            _Repository = package.Repository;
            // Runs before EnsureEnvironment because that method looks up the card type and link
            // type by the names held in the [TechConstant] fields.
            _Repository.Model.Constants.FillConstantFieldsValues(this);

            // Throws if the package is read-only or the model lacks the card type, link type or
            // the link between package and card types, so a constructed processor always has both
            // types set.
            EnsureEnvironment();
        }

        /// <summary>
        /// Регистрация обозначений на основе переданного набора отчетных документов.
        /// </summary>
        /// <param name="contents">Состав документов ТД <see cref="TechReportBuilderResultsDto"/>.</param>
        /// <param name="cancellationToken">Токен отмены асинхронной операции.</param>
        /// <returns>список сообщений в журнал событий <see cref="LogEntry"/>.</returns>
        public async Task<List<LogEntry>> GenerateDesignations(TechReportBuilderResultsDto contents, CancellationToken cancellationToken)
        {
            // A null result is rejected before any repository call is made.
            if (contents == null)
            {
                throw new ArgumentNullException(nameof(contents));
            }

            // Checked up front because the loop below may create cards of this type; without the
            // right the whole operation stops instead of failing card by card.
            if (!_Repository.Objects.CanCreate(_CardType))
            {
                // У пользователя нет прав на создание объектов в текущем состоянии.
                throw new InvalidOperationException(string.Format(Resources.NoAccessToCreateObjectOfTypeInDefaultState, _CardType.Name));
            }

            // The technology linked to the package supplies the family used to accept documents
            // and the code used to number new cards.
            var technology = await _Repository.DocumentationManager.GetDocumentsPackageTechnology(_Package, cancellationToken);
            if (technology == null)
            {
                // Нет ссылки на вариант ТП, для контейнера документов ТД.
                throw new InvalidOperationException(Resources.TechnologyToDocumentsPackageLinkExpected);
            }

            // Проверка на вариативность
            var templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            // Prototype and variant technologies each have their own creation switch on the card
            // type; any other templated type passes this check.
            if (templatedType == TechTemplatedType.Prototype && !_CardType.VariativeTechnologyOptions.Prototype.CanCreate
                || templatedType == TechTemplatedType.Variant && !_CardType.VariativeTechnologyOptions.Variant.CanCreate)
            {
                // Нельзя создавать в данном состоянии.
                string message = string.Format(Resources.ObjectCreatingRestrictedByModelSettings, _CardType.DisplayName);
                throw new InvalidOperationException(string.Format(Resources.CantCompleteOperation, message));
            }

            // A concurrent bag because the final three tasks may add entries at the same time.
            var logger = new ConcurrentBag<LogEntry>();
            // ToDto yields an editable copy; nothing reaches the package until
            // UpdateDocumentsPackageParameters is called at the end.
            var parametersContainer = await _Repository.DocumentationManager.GetDocumentsPackageParameters(_Package, cancellationToken);
            var parameters = parametersContainer?.ToDto();
            if (parameters == null)
            {
                throw new InvalidOperationException(Resources.DocumentsPackageParametersNotLoaded);
            }

            // The copy keeps every previous designation so matches can be looked up and removed
            // while the live list is rebuilt from scratch.
            var oldDesignations = parameters.Designations.ToList(); // копия старых обозначений
            parameters.Designations.Clear();

            // Computed once and appended to each document's template code when a numbered card is
            // created below.
            var technologyCode = await GetTechnologyCode(technology, cancellationToken);

            // Получение карточек регистратора.
            var cardsIds = oldDesignations.Where(item => item.RegistrationCardId > 0).Select(item => item.RegistrationCardId).Distinct().ToArray();
            // Only ids above zero are fetched, and the list is kept mutable so cards created in
            // the loop can be added and found by later documents.
            var cards = cardsIds.Length > 0 ? (await _Repository.Objects.GetByIds(cardsIds, cancellationToken)).ToList() : new List<ITechObject>();

            // Pairs of (technology, main object) used both to filter documents and to fill the
            // technology fields of new designations.
            var mainObjects = await GetMainObjects(technology, contents.Documents, cancellationToken);
            // Flattening puts each title before its secondary documents, so a secondary's title is
            // already in designationsDictionary when the secondary is handled.
            var expandedDocuments = ExpandDocuments(contents.Documents);
            // Keyed by document instance; Add throws if the same instance appears twice in the
            // expanded list.
            var designationsDictionary = new Dictionary<TechReportDocumentDto, TechDocumentDesignationDto>();

            // documentBelongsTo is the document itself for a top-level document and its title for
            // a secondary document.
            foreach (var (document, documentBelongsTo) in expandedDocuments)
            {
                // Complect documents and documents of template type "ЛР" get no designation at
                // all.
                if (document.IsComplect || document.TemplateType == "ЛР")
                {
                    continue;
                }

                // A document is kept when its main object is the package technology's family or
                // one of the collected main objects shares its family; otherwise it is dropped
                // from the list.
                if (document.MainObjectFamilyId != technology.FamilyId && mainObjects.All(oper => oper.mainObject.FamilyId != document.MainObjectFamilyId))
                {
                    continue;
                }

                // An old entry matches on template key or template name, and always on main-object
                // family; the first match wins and is removed so it cannot serve a second
                // document.
                var designation = oldDesignations.FirstOrDefault(c => (c.TemplateKey == document.TemplateKey || c.TemplateName == document.TemplateName) &&
                    c.MainObjectFamilyId == document.MainObjectFamilyId);
                // A reused entry keeps its designation and card id; only the main object name is
                // refreshed from the document.
                if (designation != null)
                {
                    designation.MainObjectName = document.MainObjectName;
                    oldDesignations.Remove(designation);
                }
                else
                {
                    // When no pair has this version id, the default tuple has a null technology,
                    // giving an empty display name and a technology id of 0.
                    var mainTechnology = mainObjects.FirstOrDefault(pair => pair.mainObject.Id == document.MainObjectVersionId);

                    // The display text falls back to the technology's Name when ToStringAsync
                    // returns null or empty.
                    var technologyName = mainTechnology.technology != null ? await mainTechnology.technology.ToStringAsync() : string.Empty;
                    if (string.IsNullOrEmpty(technologyName))
                    {
                        technologyName = mainTechnology.technology?.Name ?? string.Empty;
                    }

                    // TitleTemplateKey and TitleTemplateName stay null for a title document and
                    // name the title's template for a secondary one; RegisterDesignations later
                    // relies on that null to tell titles apart.
                    designation = new TechDocumentDesignationDto()
                    {
                        TemplateKey = document.TemplateKey,
                        TemplateName = document.TemplateName,
                        MainObjectFamilyId = document.MainObjectFamilyId,
                        MainObjectName = document.MainObjectName,
                        MainObjectTechnologyId = mainObjects.FirstOrDefault(pair => pair.mainObject.Id == document.MainObjectVersionId).technology?.Id ?? 0,
                        MainObjectTechnologyDisplayName = technologyName,
                        TitleTemplateKey = ReferenceEquals(document, documentBelongsTo) ? null : documentBelongsTo.TemplateKey,
                        TitleTemplateName = ReferenceEquals(document, documentBelongsTo) ? null : documentBelongsTo.TemplateName,
                    };
                }

                // Recorded so a later secondary document can look up its title's designation and
                // card.
                designationsDictionary.Add(document, designation);

                // The live list is rebuilt in the expanded order, so its first entry is the first
                // accepted document, which RenamePackage treats as the title candidate.
                parameters.Designations.Add(designation);

                // Создадим карточку, если по какой-то причине её нет
                if (string.IsNullOrEmpty(designation.DocumentDesignation) && !string.IsNullOrEmpty(document.TemplateCode))
                {
                    // A designation with a card id but no designation text first tries the card
                    // fetched at the start or created earlier in this loop.
                    var card = designation.RegistrationCardId > 0 ? cards.FirstOrDefault(card => card.Id == designation.RegistrationCardId) : null;

                    // A secondary document without its own card shares its title's card when the
                    // title was processed and its card is known, copying the title's card id.
                    if (card == null && !ReferenceEquals(document, documentBelongsTo) && designationsDictionary.ContainsKey(documentBelongsTo))
                    {
                        var titleDesignation = designationsDictionary[documentBelongsTo];
                        card = titleDesignation.RegistrationCardId > 0 ? cards.FirstOrDefault(card => card.Id == titleDesignation.RegistrationCardId) : null;

                        if (card != null)
                        {
                            designation.RegistrationCardId = card.Id;
                        }
                    }

                    // A stored card id whose card cannot be found is reported as an error and no
                    // new card is made, so the stale id is left in place.
                    if (designation.RegistrationCardId > 0 && card == null)
                    {
                        // Регистрационная карточка с таким идентификатором не найдена.
                        LogEntry log = new(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Error, Resources.DesignationNotRestoredFromDatabase, string.Empty);
                        logger.Add(log);
                    }
                    else if (card == null)
                    {
                        // Any failure creating one card is logged as critical and the loop
                        // continues with the next document, leaving that designation empty.
                        try
                        {
                            // Нужно создать регистр. карточку.
                            var @params = new TechRegistrationCardParametersDto()
                            {
                                TemplateName = document.TemplateName,
                                TemplateKey = document.TemplateKey,
                                MainObjectFamilyId = document.MainObjectFamilyId,
                            };

                            // The number prefix is the template code followed by the technology
                            // code, for example "A" + "BC" gives "ABC", and the enterprise code
                            // comes from the builder result.
                            var createdCard = await _Repository.DocumentationManager.CreateNumeratedRegistrationCard(_Package, @params, contents.EnterpriseCode, document.TemplateCode + technologyCode, cancellationToken);
                            if (createdCard == null)
                            {
                                throw new InvalidOperationException(Resources.RegistrationCardNotCreated);
                            }
                            // The new card's name becomes the designation, and adding it to cards
                            // lets a later secondary document reuse it through its title.
                            designation.RegistrationCardId = createdCard.Id;
                            designation.DocumentDesignation = createdCard.Name;
                            cards.Add(createdCard);
                        }
                        catch (Exception e)
                        {
                            // GetExceptionMessage turns a client error response into its title or
                            // detail text for the log entry.
                            LogEntry log = new(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, string.Format(Resources.FailedToGenerateDocumentDesignation, designation.TemplateName, designation.MainObjectName), GetExceptionMessage(e));
                            logger.Add(log);
                        }
                    }
                    else
                    {
                        designation.DocumentDesignation = card.Name;
                    }
                }
            }

            // Card cleanup, saving the parameters and renaming run concurrently; cleanup and save
            // log their own failures, so one failing does not stop the others.
            await Task.WhenAll(
                Task.Run(async () =>
                    {
                        // Удаление устаревших регистрационных карточек.
                        var actualRegistrationCardsIds = parameters.Designations.Select(designation => designation.RegistrationCardId).Distinct().Where(id => id > 0).ToArray();
                        try
                        {
                            await FindAndDeleteObsoleteRegistrationCards(actualRegistrationCardsIds, cancellationToken);
                        }
                        catch (Exception e)
                        {
                            LogEntry log = new LogEntry(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, Resources.FailedToDeleteObsoleteCards, GetExceptionMessage(e));
                            logger.Add(log);
                        }
                    }),
                Task.Run(async () =>
                    {
                        // Запись параметров в пакет.
                        try
                        {
                            await _Repository.DocumentationManager.UpdateDocumentsPackageParameters(_Package, parameters, cancellationToken);
                        }
                        catch (Exception e)
                        {
                            LogEntry log = new LogEntry(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, Resources.FailedToUpdateDocumentsPackageParameters, GetExceptionMessage(e));
                            logger.Add(log);
                        }
                    }),
                Task.Run(async () =>
                    {
                        // Переименовываем пакет, если есть титульный документ.
                        await RenamePackage(parameters.Designations.FirstOrDefault(), cancellationToken);
                    })
                );

            // ConcurrentBag enumeration order is not insertion order, so entries may come back in
            // any order.
            return logger.ToList();
        }

        /// <summary>
        /// Регистрация документов из пакета.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены асинхронной операции.</param>
        public async Task<List<LogEntry>> RegisterDesignations(CancellationToken cancellationToken)
        {
            // Проверка присутствия пакета ТД.
            var parametersContainer = await _Repository.DocumentationManager.GetDocumentsPackageParameters(_Package, cancellationToken);
            // A missing parameters container stops the operation before anything else is loaded.
            var parameters = parametersContainer?.ToDto();
            if (parameters == null)
            {
                throw new InvalidOperationException(Resources.DocumentsPackageParametersNotLoaded);
            }

            // Concurrent because the tasks queued on taskRunner at the end run alongside each
            // other.
            var logger = new ConcurrentBag<LogEntry>();
            var technology = await _Repository.DocumentationManager.GetDocumentsPackageTechnology(_Package, cancellationToken);
            if (technology == null)
            {
                // Нет ссылки на вариант ТП, для контейнера документов ТД.
                throw new InvalidOperationException(Resources.TechnologyToDocumentsPackageLinkExpected);
            }

            // Проверка на вариативность
            var templatedType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            // Same prototype and variant creation switches as in GenerateDesignations, but the
            // message is not wrapped in CantCompleteOperation.
            if (templatedType == TechTemplatedType.Prototype && !_CardType.VariativeTechnologyOptions.Prototype.CanCreate
                || templatedType == TechTemplatedType.Variant && !_CardType.VariativeTechnologyOptions.Variant.CanCreate)
            {
                // Нельзя создавать в данном состоянии.
                throw new InvalidOperationException(string.Format(
                    Resources.ObjectCreatingRestrictedByModelSettings,
                    _CardType.DisplayName));
            }

            // Получение карточек регистратора.
            var cardsIds = parameters.Designations.Select(designation => designation.RegistrationCardId).Distinct().Where(id => id > 0).ToArray();
            // Only positive card ids are fetched; with none, an empty list is used so the filter
            // below sees every card as missing.
            var cards = cardsIds.Length > 0 ? await _Repository.Objects.GetByIds(cardsIds, cancellationToken) : new List<ITechObject>();

            // Selected are designations with text that either have no card, or whose card is
            // missing or has a different name, meaning the text was changed by hand.
            var designations = parameters.Designations?.Where(designation =>
            {
                if (string.IsNullOrEmpty(designation.DocumentDesignation))
                {
                    return false;
                }

                if (designation.RegistrationCardId == 0)
                {
                    return true;
                }

                var registeredCard = cards.FirstOrDefault(card => card.Id == designation.RegistrationCardId);
                return registeredCard == null || registeredCard.Name != designation.DocumentDesignation;
            }).ToList(); // список регистраций обозначений

            // With nothing to register, neither the parameters nor the cards are touched.
            if (designations?.Count > 0)
            {
                // Designations not selected but holding a card are treated as already registered
                // and can lend their card to secondary documents below.
                var registeredDesignations = parameters.Designations.Except(designations).Where(designation => designation.RegistrationCardId > 0).ToList();

                // One existence flag per selected designation in the same order; any designation
                // text that already names a card of this type cannot be registered again.
                var registeredCardDesignationsExistance = await _Repository.Objects.Exist(
                    designations.Select(designation => (_CardType, designation.DocumentDesignation)).ToArray(), cancellationToken);
                // A snapshot of the order sent to Exist, so flags can be found by position after
                // duplicates are removed and the list is reordered.
                var checkedDesignations = designations.ToList();

                // Only designation texts that occur more than once are examined; a text used once
                // never reaches this check.
                foreach (var group in designations.GroupBy(designation => designation.DocumentDesignation).Where(group => group.Count() > 1).ToList())
                {
                    var titleDocuments = group.Where(designation => designation.TitleTemplateKey == null).ToList();
                    // A duplicate group is allowed when it holds at most one title and every
                    // member is that title, or a secondary of it with the same family, or, with no
                    // title in the group, a member whose template key and family match an already
                    // registered designation.
                    if (titleDocuments.Count < 2
                        && group.All(designation => designation.TitleTemplateKey == null || titleDocuments.Count == 1 && designation.TitleTemplateKey == titleDocuments[0].TemplateKey
                            && designation.MainObjectFamilyId == titleDocuments[0].MainObjectFamilyId
                            || titleDocuments.Count == 0 && registeredDesignations.Any(registeredDesignation =>
                            registeredDesignation.TemplateKey == designation.TemplateKey
                            && registeredDesignation.MainObjectFamilyId == designation.MainObjectFamilyId)))
                    {
                        continue;
                    }

                    // Rejected groups are removed in full and listed one line per member,
                    // designation, template name and main object name, in a single critical entry.
                    StringBuilder builder = new StringBuilder();
                    foreach (var item in group)
                    {
                        builder.AppendLine($"{item.DocumentDesignation}: {item.TemplateName} {item.MainObjectName}");
                        designations.Remove(item);
                    }

                    logger.Add(new LogEntry(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, Resources.DocumentsDesignationsNotUnique, builder.ToString()));
                }

                // Created with Globals.BatchSize; it is used only for the three final tasks, which
                // are awaited together at the end.
                var taskRunner = new BoundedTaskRunner(Globals.BatchSize);

                // Titles, whose TitleTemplateKey is null, are moved first so that by the time a
                // secondary is handled its title may already be in registeredDesignations.
                designations = designations.OrderBy(designation => designation.TitleTemplateKey == null ? 0 : 1).ToList();
                foreach (var designation in designations)
                {
                    // Reset first so a designation whose registration fails or returns null is
                    // left with no card id.
                    designation.RegistrationCardId = 0;

                    // Looks for a registered designation whose template key is this designation's
                    // title key and whose family is the same.
                    var registeredDesignation = registeredDesignations.FirstOrDefault(registeredDesignation =>
                        registeredDesignation.TemplateKey == designation.TitleTemplateKey
                        && registeredDesignation.MainObjectFamilyId == designation.MainObjectFamilyId);

                    if (registeredDesignation != null)
                    {
                        // A secondary with the same text as its registered title shares the
                        // title's card instead of creating a second card with the same name.
                        if (string.IsNullOrEmpty(designation.DocumentDesignation) || designation.DocumentDesignation == registeredDesignation.DocumentDesignation)
                        {
                            designation.DocumentDesignation = registeredDesignation.DocumentDesignation;
                            designation.RegistrationCardId = registeredDesignation.RegistrationCardId;
                            continue;
                        }
                    }

                    try
                    {
                        // IndexOf uses the snapshot taken before reordering, so the flag read is
                        // the one Exist returned for this designation.
                        if (registeredCardDesignationsExistance[checkedDesignations.IndexOf(designation)])
                        {
                            throw new InvalidOperationException(string.Format(Resources.RegistrationCardExists, designation.DocumentDesignation));
                        }

                        // Регистрируем в системе.
                        var @params = new TechRegistrationCardParametersDto
                        {
                            TemplateName = designation.TemplateName,
                            TemplateKey = designation.TemplateKey,
                            MainObjectFamilyId = designation.MainObjectFamilyId
                        };
                        // The card is created with the designation text as given; a null result
                        // leaves the card id at 0 without a log entry.
                        var registrationCard = await _Repository.DocumentationManager.CreateRegistrationCard(_Package, @params, designation.DocumentDesignation, cancellationToken);
                        if (registrationCard != null)
                        {
                            designation.RegistrationCardId = registrationCard.Id;
                            registeredDesignations.Add(designation);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Add(new LogEntry(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, string.Format(Resources.FailedToRegisterDocumentDesignation, designation.DocumentDesignation), GetExceptionMessage(e)));
                    }
                }

                // Saving, cleanup and renaming run only when something was selected for
                // registration.
                taskRunner.RunTaskAsync(() => _Repository.DocumentationManager.UpdateDocumentsPackageParameters(_Package, parameters, cancellationToken));
                taskRunner.RunTaskAsync(() => FindAndDeleteObsoleteRegistrationCards(
                    parameters.Designations.Select(designation => designation.RegistrationCardId).Distinct().Where(id => id > 0).ToArray(), cancellationToken));
                taskRunner.RunTaskAsync(() => RenamePackage(parameters.Designations.FirstOrDefault(), cancellationToken));
                // Failures in these tasks are not caught here, unlike the logged failures in
                // GenerateDesignations.
                await taskRunner.WaitAllAsync();
            }

            // Holds duplicate-group and per-designation registration failures.
            return logger.ToList();
        }

        /// <summary>
        /// Обновление списка документов, когда обозначения не присвоены.
        /// </summary>
        /// <param name="contents">Состав документов ТД <see cref="TechReportBuilderResultsDto"/>.</param>
        /// <param name="cancellationToken">Токен отмены асинхронной операции.</param>
        /// <returns>список сообщений в журнал событий <see cref="LogEntry"/>.</returns>
        public async Task<List<LogEntry>> UpdateDocumentsList(TechReportBuilderResultsDto contents, CancellationToken cancellationToken)
        {
            // Unlike GenerateDesignations, no create-permission or templated-type check is made,
            // since this method creates no cards.
            if (contents == null)
            {
                throw new ArgumentNullException(nameof(contents));
            }

            // Проверка присутствия пакета ТД.
            var parametersContainer = await _Repository.DocumentationManager.GetDocumentsPackageParameters(_Package, cancellationToken);
            var parameters = parametersContainer?.ToDto();
            if (parameters == null)
            {
                throw new InvalidOperationException(Resources.DocumentsPackageParametersNotLoaded);
            }

            var logger = new ConcurrentBag<LogEntry>();
            // Same matching scheme as GenerateDesignations: the copy is searched and the live list
            // rebuilt from scratch.
            var oldDesignations = parameters.Designations.ToList(); // копия старых обозначений
            parameters.Designations.Clear();

            var technology = await _Repository.DocumentationManager.GetDocumentsPackageTechnology(_Package, cancellationToken);
            if (technology == null)
            {
                // Нет ссылки на вариант ТП, для контейнера документов ТД.
                throw new InvalidOperationException(Resources.TechnologyToDocumentsPackageLinkExpected);
            }

            // Main objects are collected the same way as in GenerateDesignations and used for the
            // same family filter.
            var mainObjects = await GetMainObjects(technology, contents.Documents, cancellationToken);
            var expandedDocuments = ExpandDocuments(contents.Documents);
            var designationsDictionary = new Dictionary<TechReportDocumentDto, TechDocumentDesignationDto>();

            // Titles come before their secondary documents, so the title lookup below can succeed.
            foreach (var (document, documentBelongsTo) in expandedDocuments)
            {
                if (document.IsComplect || document.TemplateType == "ЛР")
                {
                    continue;
                }

                if (document.MainObjectFamilyId != technology.FamilyId && mainObjects.All(oper => oper.mainObject.FamilyId != document.MainObjectFamilyId))
                {
                    continue;
                }

                // The first old entry with the same template key or name and family is reused and
                // removed from the copy.
                var designation = oldDesignations.FirstOrDefault(designation => (designation.TemplateKey == document.TemplateKey || designation.TemplateName == document.TemplateName) &&
                    designation.MainObjectFamilyId == document.MainObjectFamilyId);
                if (designation != null)
                {
                    oldDesignations.Remove(designation);
                    designation.MainObjectName = document.MainObjectName;
                }
                else
                {
                    var mainTechnology = mainObjects.FirstOrDefault(pair => pair.mainObject.Id == document.MainObjectVersionId);

                    var technologyName = mainTechnology.technology != null ? await mainTechnology.technology.ToStringAsync() : string.Empty;
                    if (string.IsNullOrEmpty(technologyName))
                    {
                        technologyName = mainTechnology.technology?.Name ?? string.Empty;
                    }

                    // Technology and title fields are filled exactly as in GenerateDesignations,
                    // but no card is created.
                    designation = new TechDocumentDesignationDto()
                    {
                        TemplateKey = document.TemplateKey,
                        TemplateName = document.TemplateName,
                        MainObjectFamilyId = document.MainObjectFamilyId,
                        MainObjectName = document.MainObjectName,
                    };
                    designation.MainObjectTechnologyId = mainObjects.FirstOrDefault(pair => pair.mainObject.Id == document.MainObjectVersionId).technology?.Id ?? 0;
                    designation.MainObjectTechnologyDisplayName = technologyName;
                    designation.TitleTemplateKey = ReferenceEquals(document, documentBelongsTo) ? null : documentBelongsTo.TemplateKey;
                    designation.TitleTemplateName = ReferenceEquals(document, documentBelongsTo) ? null : documentBelongsTo.TemplateName;

                    // A new secondary document copies its title's designation text and card id
                    // when the title was handled earlier in this loop.
                    if (!ReferenceEquals(document, documentBelongsTo) && designationsDictionary.ContainsKey(documentBelongsTo))
                    {
                        var belongsToDesignation = designationsDictionary[documentBelongsTo];
                        designation.DocumentDesignation = belongsToDesignation.DocumentDesignation;
                        designation.RegistrationCardId = belongsToDesignation.RegistrationCardId;
                    }
                }

                designationsDictionary.Add(document, designation);
                parameters.Designations.Add(designation);
            }

            // Cleanup runs against the card ids still present, so cards of documents that vanished
            // from the list lose their links.
            await Task.WhenAll(Task.Run(async () =>
                {
                    // Удаление устаревших регистрационных карточек.
                    try
                    {
                        var actualRegistrationCardsIds = parameters.Designations.Select(designation => designation.RegistrationCardId).Distinct().Where(id => id > 0).ToArray();
                        await FindAndDeleteObsoleteRegistrationCards(actualRegistrationCardsIds, cancellationToken);
                    }
                    catch (Exception e)
                    {
                        LogEntry log = new LogEntry(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, Resources.FailedToDeleteObsoleteCards, GetExceptionMessage(e));
                        logger.Add(log);
                    }
                }, cancellationToken), Task.Run(async () =>
                {
                    // Запись параметров в пакет.
                    try
                    {
                        await _Repository.DocumentationManager.UpdateDocumentsPackageParameters(_Package, parameters, cancellationToken);
                    }
                    catch (Exception e)
                    {
                        LogEntry log = new LogEntry(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, Resources.FailedToUpdateDocumentsPackageParameters, GetExceptionMessage(e));
                        logger.Add(log);
                    }
                }, cancellationToken));

            // Holds only cleanup or save failures.
            return logger.ToList();
        }

        /// <summary>
        /// Восстановление обозначений по регистрационным карточкам.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены асинхронной операции.</param>
        /// <returns>список сообщений в журнал событий <see cref="LogEntry"/>.</returns>
        public async Task<List<LogEntry>> RestoreDesignations(CancellationToken cancellationToken)
        {
            // A plain list suffices because nothing here runs concurrently.
            List<LogEntry> log = new List<LogEntry>();

            // Проверка присутствия пакета ТД.
            var packageContainer = await _Repository.DocumentationManager.GetDocumentsPackageParameters(_Package, cancellationToken);
            var package = packageContainer?.ToDto();

            if (package == null)
            {
                throw new InvalidOperationException(Resources.DocumentsPackageParametersNotLoaded);
            }

            // With no designation holding a card, the method returns without saving.
            var registeredDesignations = package.Designations.Where(designation => designation.RegistrationCardId > 0).ToList();
            if (registeredDesignations.Count == 0)
            {
                return log;
            }

            // Получение карточек регистратора.
            var cardsIds = package.Designations.Select(c => c.RegistrationCardId).Distinct().ToArray();
            var cards = await _Repository.Objects.GetByIds(cardsIds, cancellationToken);

            // Each designation with a card is brought in line with its card's current name.
            foreach (var registeredDesignation in package.Designations.Where(designation => designation.RegistrationCardId > 0))
            {
                if (cards.FirstOrDefault(card => card.Id == registeredDesignation.RegistrationCardId) is ITechObject card)
                {

                    // The card's name wins, so a designation edited by hand is overwritten by its
                    // registration.
                    if (card.Name != registeredDesignation.DocumentDesignation)
                    {
                        registeredDesignation.DocumentDesignation = card.Name;
                    }
                }
                else
                {
                    // A card that no longer exists is logged as critical, and the designation
                    // keeps its text and stale card id.
                    var message = string.Format(Resources.DesignationRestoreFailed, registeredDesignation.DocumentDesignation, registeredDesignation.TemplateName, registeredDesignation.MainObjectName);
                    log.Add(new LogEntry(nameof(DocumentsDesignationsProcessor), LogEntryLevel.Critical, message, Resources.RegistrationCardNotFound));
                }
            }

            // Saved even when some cards were missing; a save failure throws out of this method.
            await _Repository.DocumentationManager.UpdateDocumentsPackageParameters(_Package, package, cancellationToken);

            return log;
        }

        #region Внутренние методы

        /// <summary>
        /// Removes the package's links to cards whose ids are not in actualRegistrationCardsIds,
        /// then deletes those cards that no other object still links to.
        /// </summary>
        protected async Task FindAndDeleteObsoleteRegistrationCards(int[] actualRegistrationCardsIds, CancellationToken cancellationToken)
        {
            // Only direct links of the card link type that end at card-type objects are
            // considered.
            var cardLinks = await _Package.Links.Find(_REPORTS_REGISTRATION_CARD_LINK_TYPE, TechObjectsTypesLinkDirection.Direct, _REPORTS_REGISTRATION_CARD_TYPE, cancellationToken);
            // For example, with links to cards 5 and 7 and actual ids [5], only the link to card 7
            // is removed.
            var cardLinksToDelete = cardLinks.Where(link => !actualRegistrationCardsIds.Contains(link.Object2.Id)).ToArray();
            if (cardLinksToDelete.Length == 0)
            {
                return;
            }

            var objectsIdsToDelete = new ConcurrentBag<int>();
            var taskRunner = new BoundedTaskRunner(Globals.BatchSize);

            // The links are deleted before the usage check, so the check below no longer counts
            // this package's own link to the card.
            await _Repository.ObjectsLinks.DeleteByIds(cardLinksToDelete.Select(c => c.Id).ToList(), cancellationToken);

            foreach (var oldCardLink in cardLinksToDelete)
            {
                // Each check is queued separately; ids are collected in a concurrent bag because
                // checks may finish at the same time.
                taskRunner.RunTaskAsync(async () =>
                {
                    // Удаляем только если данной карточкой никто больше не пользуется.
                    if (!await oldCardLink.Object2.Links.Any(_REPORTS_REGISTRATION_CARD_LINK_TYPE, TechObjectsTypesLinkDirection.Reverse, cancellationToken))
                    {
                        objectsIdsToDelete.Add(oldCardLink.Object2.Id);
                    }
                });
            }

            // All checks must finish before objectsIdsToDelete is read.
            await taskRunner.WaitAllAsync();

            // Cards still linked from elsewhere only lose this package's link and are not deleted.
            if (objectsIdsToDelete.Count > 0)
            {
                await _Repository.Objects.DeleteByIds(objectsIdsToDelete.ToList(), cancellationToken);
            }
        }

        /// <summary>
        /// Guards run in order: read-only package, card type, link type, then the model link
        /// between them; the first failure throws and stops construction.
        /// </summary>
        private void EnsureEnvironment()
        {
            // A read-only package is refused at once because every public method writes its
            // parameters.
            if (_Package.IsReadOnly)
            {
                throw new InvalidOperationException(string.Format(Resources.Object_IsReadonly, _Package.Name));
            }

            // Both lookups throw when the model has no type with the configured name, so the
            // fields are never left null after this method.
            _CardType = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_REGISTRATION_CARD_TYPE)
                ?? throw new InvalidOperationException(string.Format(Resources.NotFoundTypeInModel, _REPORTS_REGISTRATION_CARD_TYPE));
            _CardLinkType = _Repository.Model.LinksTypes.GetByName(_REPORTS_REGISTRATION_CARD_LINK_TYPE)
                ?? throw new InvalidOperationException(string.Format(Resources.NotFoundLinkTypeInModel, _REPORTS_REGISTRATION_CARD_LINK_TYPE));

            // The model must allow a direct link of the card link type from the package's type to
            // the card type, or cards could not be attached.
            if (_Repository.Model.ObjectsTypesLinks.Find(_Package.Type, _CardType, _CardLinkType, TechObjectsTypesLinkDirection.Direct).Count == 0)
            {
                // Для варианта технология нет свойства указывающего на регистрационную карточку.
                throw new InvalidOperationException(Resources.LinkTypePropertyNotDefinedBetweenObjectTypes);
            }
        }

        /// <summary>
        /// Получение префикса код подразделения + код технологии/варианта.
        /// </summary>
        private async Task<string> GetTechnologyCode(ITechObject technology, CancellationToken cancellationToken)
        {
            // Both attributes are requested together; a null result gives an empty code and card
            // numbers then use the template code alone.
            var attributes = await technology.Attributes.GetByNames((List<string>)[_REPORTS_TECHNOLOGY_TYPE_ATTR, _REPORTS_TECHNOLOGY_EXEC_TYPE_ATTR], cancellationToken);
            if (attributes == null)
            {
                return string.Empty;
            }

            // The organisation-type value comes first, then the execution-type value; for "A" and
            // "B" the code is "AB", and a missing attribute adds nothing.
            var technologyCode = GetAttributeValue(attributes, _REPORTS_TECHNOLOGY_TYPE_ATTR)
                + GetAttributeValue(attributes, _REPORTS_TECHNOLOGY_EXEC_TYPE_ATTR);

            return technologyCode;

            // Matches by the attribute type's name and takes only string values; any other value
            // type counts as empty.
            static string GetAttributeValue(IReadOnlyList<ITechObjectAttribute> attributes, string attributeName)
            {
                var attribute = attributes.FirstOrDefault(attribute => attribute.ObjectTypeAttribute.AttributeType.Name == attributeName);
                return (attribute?.Value as StringValue)?.Value ?? string.Empty;
            }
        }

        /// <summary>
        /// Переименовывает пакет ТД по обозначению титульного документа.
        /// </summary>
        /// <param name="titleDocumentDesignation">Обозначение титульного документа.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        private async Task RenamePackage(TechDocumentDesignationDto? titleDocumentDesignation, CancellationToken cancellationToken)
        {
            // Nothing is renamed unless the candidate title designation already has a card.
            if (titleDocumentDesignation == null || titleDocumentDesignation.RegistrationCardId <= 0)
            {
                return;
            }

            // Only a package whose current name parses as a GUID is renamed, so a name set once by
            // this method is not changed again.
            if (!Guid.TryParse(_Package.Name, out var _))
            {
                // Имя пакета и регистрационного номера - разные объекты
                return;
            }

            // The template is looked up by key first and by name when the key finds nothing.
            var template = await _Repository.DocumentationManager.TemplatesRepository.GetByKey(titleDocumentDesignation.TemplateKey, cancellationToken) ??
                await _Repository.DocumentationManager.TemplatesRepository.GetByName(titleDocumentDesignation.TemplateName, cancellationToken);

            if (template == null)
            {
                return;
            }

            string templateType;
            try
            {
                templateType = await GetTemplateType(template, cancellationToken);

                if (string.IsNullOrEmpty(templateType))
                {
                    return;
                }

                // The package takes the designation as its name only when the template type is in
                // the title-type list, compared without regard to case.
                if (_REPORTS_TITLE_DOCUMENT_TYPES.Split(';').Any(item => item.Equals(templateType, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // An empty designation leaves the name unchanged even for a title template.
                    if (!string.IsNullOrEmpty(titleDocumentDesignation?.DocumentDesignation))
                    {
                        await _Package.ChangeName(titleDocumentDesignation.DocumentDesignation, cancellationToken);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Определяет вид документа по шаблону.
        /// </summary>
        /// <param name="template">Шаблон документа.</param>
        /// <param name="cancellationToken">Токен отмены асинхронной операции.</param>
        /// <returns>Атрибут вида шаблона.</returns>
        private async Task<string> GetTemplateType(ITechReportTemplatesRepositoryEntry? template, CancellationToken cancellationToken)
        {
            // A null template yields an empty type, which RenamePackage treats as not a title.
            if (template == null)
            {
                return String.Empty;
            }

            // The template file is loaded from the templates repository as bytes and read from
            // memory.
            var documentBytes = await _Repository.DocumentationManager.TemplatesRepository.GetDocument(template.Id, cancellationToken);
            using var memoryStream = new MemoryStream(documentBytes);
            try
            {
                // A file that cannot be loaded falls into the catch and yields an empty type.
                var document = Welletec.Reports.Document.Load(memoryStream);
                // The type is the description's "Type" attribute, read only when the document has
                // template data; otherwise the result is empty.
                return document?.TemplateData != null && document.Description.Attributes["Type"]?.Value?.ToString() is string documentType ? documentType : string.Empty;
            }
            catch (Exception)
            {
                // некорректный файл шаблона
            }

            return string.Empty;
        }

        /// <summary>
        /// Получения текста ошибки.
        /// </summary>
        private string GetExceptionMessage(Exception ex)
        {
            // A null exception yields an empty message.
            if (ex == null)
            {
                return string.Empty;
            }

            // Client errors carry the server response, which is preferred over the exception
            // message when it holds usable text.
            if (ex is LoodsmanClientException clientException)
            {
                string response = clientException.Response;
                // A response that is empty or not JSON is returned as raw text.
                if (string.IsNullOrWhiteSpace(response))
                {
                    return ex.Message;
                }

                JsonDocument jsonDocument;
                try
                {
                    // Text that is not valid JSON is returned as the message unchanged.
                    jsonDocument = JsonDocument.Parse(response);
                }
                catch (JsonException)
                {
                    return response;
                }
                // A JSON object's "title" is checked first; for {"title":"X","detail":"Y"} the
                // result is "X".
                if (jsonDocument.RootElement.ValueKind == JsonValueKind.Object
                    && jsonDocument.RootElement.TryGetProperty("title", out JsonElement titleProperty))
                {
                    return titleProperty.GetString() ?? string.Empty;
                }

                // "detail" is used only when the object has no "title".
                if (jsonDocument.RootElement.ValueKind == JsonValueKind.Object
                        && jsonDocument.RootElement.TryGetProperty("detail", out JsonElement detailProperty))
                {
                    return detailProperty.GetString() ?? string.Empty;
                }

                // JSON that is not an object, or an object with neither property, is returned as
                // raw text.
                return response;
            }

            return ex.Message;
        }

        /// <summary>
        /// Получает список пар (исполнение ТП, комплекс/сборка) для всех основных объектов выбранных документов.
        /// </summary>
        /// <param name="technology">Исполнение ТП.</param>
        /// <param name="documents">Документы ТД.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список пар (исполнение ТД, объект).</returns>
        /// <exception cref="ArgumentNullException"></exception>
        private async Task<List<(ITechObject technology, ITechObject mainObject)>> GetMainObjects(ITechObject technology, IReadOnlyList<TechReportDocumentDto> documents, CancellationToken cancellationToken)
        {
            // Both arguments are required; an empty document list returns an empty list without
            // querying the technology.
            if (technology == null)
            {
                throw new ArgumentNullException(nameof(technology));
            }

            if (documents == null)
            {
                throw new ArgumentNullException(nameof(documents));
            }

            if (documents.Count == 0)
            {
                return new List<(ITechObject technology, ITechObject mainObject)>();
            }

            // The helper's collected pairs are the starting list; documents whose family is not in
            // it are added below.
            var helper = new TechnologyContentHelper(_Repository);

            // Получаем комплексы и сборки из ТП.
            List<(ITechObject technology, ITechObject mainObject)> result = await helper.CollectMainObjects(technology, cancellationToken);

            // Получаем комплексы и сборки, не попавшие ТП, но вошедшие в состав выпускаемых документов (оригиналы или ТУ).
            var additionalMainObjectIds = documents
                .Where(doc => result.All(item => item.mainObject.FamilyId != doc.MainObjectFamilyId))
                .Select(doc => doc.MainObjectVersionId)
                .Distinct()
                .ToList();

            // Extra objects are fetched by version id and all paired with the package technology,
            // for example a document with family 12 not found in the helper's result adds
            // (technology, object 12's version).
            if (additionalMainObjectIds.Count > 0)
            {
                var additionalMainObjects = await _Repository.Objects.GetByIds(additionalMainObjectIds, cancellationToken);
                if (additionalMainObjects.Count > 0)
                {
                    // Ids not found by GetByIds are simply absent, so their documents are filtered
                    // out later by the family check.
                    result.AddRange(additionalMainObjects.Select(obj => (technology, obj)));
                }
            }

            return result;
        }

        /// <summary>
        /// Flattens top-level documents and their secondary documents into (document, owner) pairs,
        /// the owner being the document itself for a top-level entry.
        /// </summary>
        private List<(TechReportDocumentDto document, TechReportDocumentDto documentBelongsTo)> ExpandDocuments(List<TechReportDocumentDto> documents)
        {
            if (documents == null)
            {
                throw new ArgumentNullException(nameof(documents));
            }

            var result = new List<(TechReportDocumentDto document, TechReportDocumentDto documentBelongsTo)>();

            foreach (var document in documents)
            {
                // The top-level document is added before its secondaries, so callers always meet a
                // title before the documents that belong to it.
                result.Add((document, document));

                if (document.SecondaryDocuments?.Count > 0)
                {
                    // Each secondary document is paired with the top-level document that lists it;
                    // secondaries of secondaries are not expanded.
                    result.AddRange(document.SecondaryDocuments.Select(secondaryDocument => (secondaryDocument, document)).ToList());
                }
            }

            return result;
        }

        #endregion
    }
}
