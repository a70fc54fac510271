/*
 * Exposes an authorized HTTP API for technical documentation packages tied to technology objects
 * in the repository. Every action loads objects through the injected repository and checks their
 * model type against the constant type names. Failures are answered with ProblemDetails. Default
 * parameters are read from the per-database Documentation node of the global profile and picked by
 * matching rules against the technology's type chain. Creating a package builds the package
 * object, links it to the technology and stores its parameters. The approved-documents action
 * parses the package's last stored essentials, drops some pages, and fills the rest with main
 * objects, templates and display names computed concurrently.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Welletec.Common.Web.Client;
using Welletec.Common.Web.Profiles;
using Welletec.Common.Web.Swagger;
using Welletec.Reports;
using Welletec.Reports.Builder;
using Welletec.Vertical.Core;
using Welletec.Vertical.Reports.Builder;
using Welletec.Vertical.Web.Server;
using Welletec.Vertical.Web.Server.Controllers;
using Welletec.Vertical.Web.Server.Profiles;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Every action is a POST under the fixed packages route and requires authorization; the
    /// technology or package is identified by an integer in the body or the route.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("/api/documentation/packages")]
    [SwaggerTag("Documentation packages")]
    internal class DocumentationPackagesController : ControllerBase
    {
    /// <summary>
    /// Shared repository giving access to objects, the model, the template manager and the
    /// documentation manager; every action goes through it.
    /// </summary>
    private readonly ITechDataRepository _Repository;

        /// <summary>
        /// Client used only to open the application's global settings profile when default
        /// parameters are requested.
        /// </summary>
        private readonly ProfilesClient _ProfilesClient;

        /// <summary>
        /// Type name a package object must be an instance of; also used to look up the package type
        /// when creating one.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_TD_SET_TYPE = "Комплект ТД";

        /// <summary>
        /// Name of the link type created from the technology to a new package.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_TD_SET_LINK_TYPE = "Комплект ТД";

        /// <summary>
        /// Type name a technology must be an instance of for the default-parameters action, and the
        /// type name at which the upward type walk stops.
        /// </summary>
        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;

        public DocumentationPackagesController(ITechDataRepository repository, ProfilesClient profilesClient)
        {
            // Both dependencies are required; a null one fails construction instead of failing
            // later inside an action.
            _Repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _ProfilesClient = profilesClient ?? throw new ArgumentNullException(nameof(profilesClient));
            // Runs after both fields are assigned and after the field initializers, so the
            // repository's model is available when the controller's constant fields are processed.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
        }

        #region Документы
 
        /// <summary>
        /// Получить параметры комплекта ТД по умолчанию для указанного техпроцесса.
        /// </summary>
        /// <param name="technologyId">Номер техпроцесса.</param>
        /// <returns>Значения параметров комплекта ТД по умолчанию.</returns>
        [HttpPost("get-default-parameters")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        public async Task<ActionResult<TechDocumentsPackageParametersExDto>> GetDocumentsPackageDefaultParameters([FromBody] int technologyId, CancellationToken cancellationToken)
        {
            // The object must exist and be an instance of the common technology type; otherwise
            // the response is 404 with the technology-not-found message.
            var technology = await _Repository.Objects.GetById(technologyId, cancellationToken);
            if (technology == null || !technology.IsInstanceOf(this._COMMON_TECHNOLOGY_TYPE))
            {
                return Problem(detail: Resources.NotFoundTechnologyById, statusCode: StatusCodes.Status404NotFound);
            }

            // Глобальные настройки Вертикали
            var globalSettings = await Profile.OpenAsync(
                this._ProfilesClient,
                VerticalEnvironment.ApplicationId,
                cancellationToken: cancellationToken);
            // A missing global profile is reported as 404, not 500.
            if (globalSettings == null)
            {
                return Problem(detail: Resources.FailedToGetGlobalSettings, statusCode: StatusCodes.Status404NotFound);
            }
            var databaseName = HttpContext.GetDatabaseName();
            // Settings are stored per database: the node path is the current request's database
            // name followed by Documentation. Without that node the response is an all-default
            // DTO.
            var documentationNode = await globalSettings.GetNodeAsync(new List<string> { databaseName, "Documentation" }, cancellationToken);
            if (documentationNode == null) { return Ok(new TechDocumentsPackageParametersExDto()); }

            // The template kind is read before parsing so that the early returns below can set
            // CombineOperationalDocuments, which is true only for an operational template.
            var technologyType = await _Repository.TemplateManager.GetTechnologyTemplatedType(technology, cancellationToken);
            DocumentationParametersDto packageParameters;
            try
            {
                // A failure while reading the settings node becomes 404 with the settings-read
                // message. A null result or an empty rule list falls back to default values.
                packageParameters = await DocumentationParametersHelper.ReadDocumentationParameters(documentationNode, cancellationToken);
                if (packageParameters == null || packageParameters.DocumentsPackageDefaultParameters.Count == 0) { return Ok(new TechDocumentsPackageParametersExDto() { CombineOperationalDocuments = technologyType == TechTemplatedType.OperationalTechTemplate }); }
            }
            catch (Exception ex)
            {
                return Problem(detail: Resources.FailedToReadVerticalGlobalSettings, statusCode: StatusCodes.Status404NotFound);
            }

            // A rule applies when its IsTemplate flag equals whether the technology is a
            // parametric template, and its type list is empty or names a type the technology is an
            // instance of. For example, a parametric technology never matches a rule whose
            // IsTemplate is false.
            var targetRules = packageParameters.DocumentsPackageDefaultParameters.Where(rule =>
            {
                var targetTemplatedType = technologyType == TechTemplatedType.ParametricTechTemplate;
                return targetTemplatedType == rule.IsTemplate && (rule.TechonlogyTypes.Count == 0 || rule.TechonlogyTypes.Any(technologyTypeName => technology.IsInstanceOf(technologyTypeName)));
            }).ToList();
            if (!targetRules.Any()) { return Ok(new TechDocumentsPackageParametersExDto() { CombineOperationalDocuments = technologyType == TechTemplatedType.OperationalTechTemplate }); }

            // Walks from the technology's own type up through its base types, so the most specific
            // rule wins regardless of rule order. Example: type B derives from A and the rules are
            // [R1 for A, R2 for B]. At B the first rule naming B is R2, so R2 is returned even
            // though R1 comes first.
            var currentType = technology.Type;
            do
            {
                // поиск правила по самому типу, а потом по базовым типам
                var defaultRule = targetRules.FirstOrDefault(rule => rule.TechonlogyTypes.Any(ruleTechnologyType => currentType.Name == ruleTechnologyType));
                if (defaultRule != null)
                {
                    // A matched rule is first copied into a parameters DTO by the local Convert,
                    // then DocumentationParametersHelper.Convert builds the extended response for
                    // this technology.
                    var result = await DocumentationParametersHelper.Convert(Convert(defaultRule), _Repository, technology, cancellationToken);
                    return Ok(result);
                }

                // Moves to the base type only while BaseId is positive and the current type is not
                // the common technology type; otherwise the walk ends with null. Matching at each
                // level is by exact type name, unlike the IsInstanceOf filter above.
                currentType = currentType.BaseId > 0 && currentType.Name != this._COMMON_TECHNOLOGY_TYPE ? currentType.Model.ObjectsTypes.GetById(currentType.BaseId) : null;
            }
            while (currentType != null);

            // поиск правила для всех техпроцессов
            var defaultForAll = targetRules.FirstOrDefault(r => r.TechonlogyTypes.Count == 0);
            // Only rules with an empty type list serve as the fallback. If there is none, the
            // result is an all-default DTO, without the operational-template flag set by the
            // earlier returns.
            if (defaultForAll == null) { return Ok(new TechDocumentsPackageParametersExDto()); }

            // The fallback rule's own Parameters go straight to the helper, without the local
            // Convert used for type-specific rules.
            var defaultForAllResult = await DocumentationParametersHelper.Convert(defaultForAll.Parameters, _Repository, technology, cancellationToken);
            return Ok(defaultForAllResult);
        }

        /// <summary>
        /// Создать комплект ТД для указанного техпроцесса.
        /// </summary>
        /// <remarks>
        /// Ограничивать создание комплекта ТД типом.
        /// В строю объекта указывать ссылку на техпроцесс.
        /// </remarks>
        /// <param name="request">Параметры создания комплекта документации.</param>
        /// <returns>Идентификатор созданного объекта.</returns>
        [HttpPost("create")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 422)]
        [ProducesResponseType(typeof(ProblemDetails), 500)]
        public async Task<ActionResult<int>> CreateDocumentsPackage([FromBody] DocumentationPackageCreateRequestDto request, CancellationToken cancellationToken)
        {
            // Checks run from model to rights. The package type must exist (404) and its prototype
            // must allow creation (422). The user must also be allowed to create it; that Problem
            // has no explicit status, so ControllerBase.Problem reports 500.
            var packageType = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_TD_SET_TYPE);
            if (packageType == null)
            {
                return Problem(detail: string.Format(Resources.NotFoundTypeInModel, _REPORTS_TD_SET_TYPE), statusCode: StatusCodes.Status404NotFound);
            }
            else if (!packageType.VariativeTechnologyOptions.Prototype.CanCreate)
            {
                var message = string.Format(Resources.ObjectCreatingRestrictedByModelSettings, (object)packageType.DisplayName);
                return Problem(detail: string.Format(Resources.CantCompleteOperation, (object)message), statusCode: StatusCodes.Status422UnprocessableEntity);
            }
            else if (!_Repository.Objects.CanCreate(packageType))
            {
                return Problem(detail: Resources.NoAccessToCreateObjectOfThisTypeInDefaultState);
            }

            var technologyId = request.TechnologyId;
            // A read-only technology is rejected with 422 before anything is created.
            var technology = await _Repository.Objects.GetById(technologyId, cancellationToken);
            if (technology == null)
            {
                return Problem(detail: Resources.NotFoundTechnologyById, statusCode: StatusCodes.Status404NotFound);
            }
            else if (technology.IsReadOnly)
            {
                return Problem(detail: string.Format(Resources.Object_IsReadonly, technology.DisplayName), statusCode: StatusCodes.Status422UnprocessableEntity);
            }

            // The link type is resolved before any object is created, so a missing link type stops
            // the request with the repository unchanged.
            var linkType = _Repository.Model.LinksTypes.GetByName(this._REPORTS_TD_SET_LINK_TYPE);
            if (linkType == null)
            {
                return Problem(detail: string.Format(Resources.NotFoundLinkTypeInModel, this._REPORTS_TD_SET_LINK_TYPE), statusCode: StatusCodes.Status404NotFound);
            }
            try
            {
                // Order matters: the package must exist before the technology can link to it, and
                // its parameters are stored last. Any exception from these steps returns 500 with
                // the exception message.
                var package = await _Repository.Objects.Create(packageType, request.PackageKeyAttribute, cancellationToken);
                await technology.Links.Create(package, linkType, cancellationToken);
                await _Repository.DocumentationManager.UpdateDocumentsPackageParameters(package, request.Parameters, cancellationToken);
                return Ok(package.Id);
            }
            catch (Exception ex)
            {
                return Problem(detail: ex.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// Получить параметры комплекта ТД.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        [HttpPost("{id:int}/get-parameters")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 500)]
        public async Task<ActionResult<TechDocumentsPackageParametersExDto>> GetDocumentsPackageParameters([FromRoute] int id, CancellationToken cancellationToken)
        {
            // Only objects of the package type are accepted; anything else is reported as not
            // found.
            var package = await _Repository.Objects.GetById(id, cancellationToken);
            if (package == null || !package.IsInstanceOf(this._REPORTS_TD_SET_TYPE))
            {
                return Problem(detail: Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
            }

            // The linked technology is passed to the helper so the returned parameters can be
            // resolved against it.
            var technology = await this._Repository.DocumentationManager.GetDocumentsPackageTechnology(package, cancellationToken);
            try
            {
                // When no parameters are stored, an empty parameters DTO is converted instead, so
                // the caller still gets a full response. Exceptions from loading or converting
                // become 500.
                var result = await DocumentationParametersHelper.Convert((await _Repository.DocumentationManager.GetDocumentsPackageParameters(package, cancellationToken))?.ToDto() ?? new TechDocumentsPackageParametersDto(), _Repository, technology, cancellationToken);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return Problem(detail: ex.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// Обновить набор настроек комплекта ТД для указанного объекта.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="parameters">Параметры комплекта ТД.</param>
        [HttpPost("{id:int}/update-parameters")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 500)]
        public async Task<ActionResult> UpdateDocumentsPackageParameters([FromRoute] int id, [FromBody] TechDocumentsPackageParametersDto parameters, CancellationToken cancellationToken)
        {
            var package = await _Repository.Objects.GetById(id, cancellationToken);
            if (package == null || !package.IsInstanceOf(this._REPORTS_TD_SET_TYPE))
            {
                return Problem(detail: Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
            }

            try
            {
                // The body is handed to the documentation manager as is; an exception becomes 500
                // with its message.
                await _Repository.DocumentationManager.UpdateDocumentsPackageParameters(package, parameters, cancellationToken);
            }
            catch (Exception ex)
            {
                return Problem(detail: ex.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
            return Ok();
        }

        /// <summary>
        /// Получить список согласованных документов указанного комплекта ТД для указанного объекта.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        [HttpPost("{id:int}/get-approved-documents")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(typeof(ProblemDetails), 404)]
        [ProducesResponseType(typeof(ProblemDetails), 500)]
        public async Task<ActionResult<List<ApprovedDocumentDto>>> GetApprovedDocuments([FromRoute] int id, CancellationToken cancellationToken)
        {
            var package = await _Repository.Objects.GetById(id, cancellationToken);
            if (package == null || !package.IsInstanceOf(this._REPORTS_TD_SET_TYPE))
            {
                return Problem(detail: Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
            }

            // A package without a linked technology cannot be resolved and fails with the
            // link-expected message, using the default 500 status.
            var technology = await _Repository.DocumentationManager.GetDocumentsPackageTechnology(package, cancellationToken);
            if (technology == null)
            {
                return Problem(detail: Resources.TechnologyToDocumentsPackageLinkExpected);
            }

            // The stored parameters supply the template list that decides which pages can be
            // matched to a template.
            var packageParameters = await _Repository.DocumentationManager.GetDocumentsPackageParameters(package, cancellationToken);
            if (packageParameters == null)
            {
                return Problem(detail: Resources.DocumentsPackageParametersNotLoaded, statusCode: StatusCodes.Status500InternalServerError);
            }

            var result = new List<ApprovedDocumentDto>();
            // Empty essentials bytes yield an empty list instead of an error.
            var bytes = await _Repository.DocumentationManager.GetLastEssentials(package, cancellationToken);
            if (bytes.Length == 0)
            {
                return Ok(result);
            }

            try
            {
                // Any exception while parsing or building the list is caught below and reported as
                // an essentials-loading failure; this includes exceptions from the concurrent
                // display-name tasks.
                using (var stream = new MemoryStream(bytes))
                {
                    var essentials = ComplectEssentials.Parse(stream);
                    if (essentials == null) { return Problem(detail: Resources.ReportEssentialsLoadingFailed); }

                    if (essentials.Pages.Count == 0) { return Ok(result); }

                    // Преобразовать информацию о страницы в дто и удалить лабораторные работы (если они попали в комплект)
                    var pageComparer = new GenericComparer<(int ObjectId, Guid TemplateId)>((x, y) => x.ObjectId == y.ObjectId && x.TemplateId == y.TemplateId);
                    // Pages with status Other are dropped, then pages are made unique by main
                    // object family and template id, keeping the first. Example: two pages with
                    // family 15 and the same template become one entry. Each kept page is paired
                    // with an empty DTO that the loop below fills.
                    var essPages = essentials.Pages.Where(p => p.Status != PageStatus.Other)
                        .DistinctBy(p => (p.GetMainObjectFamilyId(), p.TemplateId), pageComparer)
                        .Select(p => (p, new ApprovedDocumentDto())).ToList();

                    // собрать список доступных операций
                    var technologyContentHelper = new TechnologyContentHelper(_Repository);
                    // Operations across the technology are collected only when some page belongs
                    // to another family. Otherwise an empty list is used, and every remaining page
                    // resolves to the technology itself.
                    var mainObjects = essPages.Any(p => p.p.GetMainObjectFamilyId() != technology.FamilyId) ? await technologyContentHelper.CollectMainObjects(technology, cancellationToken) : new List<(ITechObject technology, ITechObject operation)>();

                    // список шаблонов
                    var templatesRepo = _Repository.DocumentationManager.TemplatesRepository;
                    // Repository templates are narrowed to those referenced by the package
                    // parameters, by key or by name. Their type attributes are then read once for
                    // all of them.
                    var templatesRepoEntries = await templatesRepo.GetAllWithFileNames(cancellationToken);
                    var packageTemplates = templatesRepoEntries.Where(t =>
                        packageParameters.Templates.Any(packageTemplate => packageTemplate.Key == t.Key || packageTemplate.Name == t.Name)).ToArray();
                    var templatesTypes = await GetTemplatesTypes(packageTemplates, cancellationToken);

                    // Display-name lookups run as tasks on a runner built with Globals.BatchSize.
                    // Results go into a concurrent dictionary keyed by object id, so an object
                    // shared by several pages is named once.
                    var taskRunner = new BoundedTaskRunner(Globals.BatchSize);
                    var displayNamesSource = new ConcurrentDictionary<int, string>();
                    foreach (var item in essPages)
                    {
                        // A page's template is matched by id first, and by name only when no id
                        // matches.
                        var template = packageTemplates.FirstOrDefault(t => t.Key == item.Item1.TemplateId)
                            ?? packageTemplates.FirstOrDefault(t => t.Name == item.Item1.TemplateName);
                        if (template == null) continue; // MGVERT-10483 Кмплект ТД не смог прочитать метку шаблона документа

                        // В комплект ТД можно добавлять только ТК, МК и ТП - после метод дополнительны проверки не нужен
                        if ((templatesTypes.ContainsKey(template.Id) ? templatesTypes[template.Id] : string.Empty) == "ЛР")
                        {
                            // Templates whose type attribute is ЛР are skipped. Templates absent
                            // from the type map count as having an empty type and are kept.
                            continue;
                        }

                        var mainObjectFamilyId = item.Item1.GetMainObjectFamilyId();
                        // For a page from another family, the operation and its technology come
                        // from the collected list. FirstOrDefault on that tuple list yields a
                        // tuple of nulls when no operation has the family, so both stay null.
                        // Pages of the technology's own family use the technology for both.
                        var mainObject = (mainObjectFamilyId != technology.FamilyId ? mainObjects?.FirstOrDefault(oper => oper.operation.FamilyId == mainObjectFamilyId).operation : technology);
                        var mainObjectTechnology = mainObjectFamilyId != technology.FamilyId ? mainObjects?.FirstOrDefault(oper => oper.operation.FamilyId == mainObjectFamilyId).technology : technology;
                        item.Item2.MainObject = mainObject?.ToDto();
                        item.Item2.MainObjectTechnology = mainObjectTechnology?.ToDto();
                        item.Item2.Template = template.ToDto();

                        // Pages without a main object get no display-name task; their DTO lacks
                        // MainObject and is dropped from the result.
                        if (mainObject == null) { continue; }


                        await taskRunner.RunTaskAsync(async () =>
                        {
                            // The ContainsKey check avoids repeating lookups. If two tasks race on
                            // the same id, TryAdd keeps the first name and ignores the second.
                            if (mainObject != null && !displayNamesSource.ContainsKey(mainObject.Id))
                            {
                                var displayName = await mainObject.ToStringAsync();
                                // An empty formatted string falls back to the object's Name.
                                if (string.IsNullOrEmpty(displayName))
                                {
                                    displayName = mainObject.Name;
                                }

                                displayNamesSource.TryAdd(mainObject.Id, displayName);
                            }

                            if (mainObjectTechnology != null && !displayNamesSource.ContainsKey(mainObjectTechnology.Id))
                            {
                                var displayName = await mainObjectTechnology.ToStringAsync();
                                if (string.IsNullOrEmpty(displayName))
                                {
                                    displayName = mainObjectTechnology.Name;
                                }

                                displayNamesSource.TryAdd(mainObjectTechnology.Id, displayName);
                            }
                        });
                    }

                    // All tasks must finish before the dictionary is read, or the lookups below
                    // could miss keys.
                    await taskRunner.WaitAllAsync();
                    // Only entries with a main object, template and technology are returned. Each
                    // of those had both ids named by a task, so the dictionary reads find their
                    // keys.
                    return Ok(essPages.Where(p => p.Item2 is { MainObject: not null, Template: not null, MainObjectTechnology: not null }).Select(item =>
                    {
                        item.Item2.MainObject.DisplayName = displayNamesSource[item.Item2.MainObject.Id];
                        item.Item2.MainObjectTechnology.DisplayName = displayNamesSource[item.Item2.MainObjectTechnology.Id];
                        return item.Item2;
                    }).ToList());
                }
            }
            catch
            {
                // The bare catch maps any failure here to the same loading-failure message, with
                // the default 500 status.
                return Problem(detail: Resources.ReportEssentialsLoadingFailed);
            }
            }

            /// <summary>
            /// Returns a map from template entry id to the Type attribute of its document. The
            /// value is an empty string where the document has no template data, cannot be loaded,
            /// or has no such value. Documents for all entries arrive as one zip archive, and zip
            /// members are matched to entries by file name.
            /// </summary>
            private async Task<Dictionary<int, string>> GetTemplatesTypes(ITechReportTemplatesRepositoryEntryEx[] templateEntries, CancellationToken cancellationToken)
            {
                if (templateEntries is null)
                {
                    throw new ArgumentNullException(nameof(templateEntries));
                }

                var resultDict = new Dictionary<int, string>();
                byte[] docBytes = await _Repository.DocumentationManager.TemplatesRepository.GetDocuments(templateEntries.Select(entry => entry.Id).ToList(), cancellationToken);
                // A null archive gives an empty map; the caller treats missing ids as having an
                // empty type.
                if (docBytes == null) { return resultDict; }

                using (var stream = new MemoryStream(docBytes))
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    foreach (var zipEntry in zip.Entries)
                    {
                        var targetEntry = templateEntries.FirstOrDefault(entry => zipEntry.Name == entry.FileName);
                        // Zip members whose name matches no entry's FileName are ignored.
                        if (targetEntry == null) { continue; }
                        await using (var zipEntryStream = zipEntry.Open())
                        {
                            // The member is copied into a memory stream sized from its length and
                            // then rewound, so Document.Load reads from a seekable stream
                            // positioned at its start.
                            using (var memoryStream = new MemoryStream((int)zipEntry.Length))
                            {
                                await zipEntryStream.CopyToAsync(memoryStream);
                                memoryStream.Position = 0;

                                try
                                {
                                    try
                                    {
                                        var doc = Document.Load(memoryStream); // Почему-то падает если сразу создает поток
                                        // Missing template data yields an empty type; otherwise
                                        // the Type attribute's value is used, or an empty string
                                        // when it has no value.
                                        if (doc?.TemplateData == null) { resultDict.Add(targetEntry.Id, string.Empty); }
                                        else { resultDict.Add(targetEntry.Id, doc.Description.Attributes["Type"]?.Value?.ToString() ?? string.Empty); }
                                    }
                                    catch
                                    {
                                        // A document that fails to load still gets an entry with
                                        // an empty type, so later lookups treat it as untyped.
                                        resultDict.Add(targetEntry.Id, string.Empty);
                                    }
                                }
                                finally
                                {
                                    zipEntryStream.Close();
                                }
                            }
                        }
                    }
                }

                return resultDict;
            }
        #endregion

        #region Конвертация
        /// <summary>
        /// Copies a rule's parameters into a package parameters DTO flag by flag, and rebuilds each
        /// template link with its name, attributes, key and reshuffle flag. A null rule or null
        /// Parameters yields an empty DTO.
        /// </summary>
        private TechDocumentsPackageParametersDto Convert(DocumentsPackageParametersRuleDto rule)
        {
            if (rule?.Parameters == null) { return new TechDocumentsPackageParametersDto(); }
            return new TechDocumentsPackageParametersDto()
            {
                CombineOperationalDocuments = rule.Parameters.CombineOperationalDocuments,
                CreateEndToEndDocument = rule.Parameters.CreateEndToEndDocument,
                EndToEndNumberingStart = rule.Parameters.EndToEndNumberingStart,
                FillChangesBlocks = rule.Parameters.FillChangesBlocks,
                GeneratePackage = rule.Parameters.GeneratePackage,
                IncludeBaseOperationsContent = rule.Parameters.IncludeBaseOperationsContent,
                RenumberEndToEndDocument = rule.Parameters.RenumberEndToEndDocument,
                UseEndToEndNumbering = rule.Parameters.UseEndToEndNumbering,
                Templates = rule.Parameters.Templates.Select(templateLink => new TechReportTemplateLinkDto()
                {
                    Name = templateLink.Name,
                    Attributes = templateLink.Attributes,
                    Key = templateLink.Key,
                    Reshuffle = templateLink.Reshuffle,
                }).ToList()
            };
        }
        #endregion
    }
}
