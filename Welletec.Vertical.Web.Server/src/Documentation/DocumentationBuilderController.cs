/*
 * Exposes an authorized HTTP API that runs documentation builder sessions. A client starts a
 * session, polls its state, lists or downloads the produced PDF files, and then stops the session
 * or saves its output into a documentation package object. Starting a session gathers a profile, a
 * presentation model, a builder configuration name and the requested objects, packs them with the
 * caller's access token into ReportBuilderSessionInputData, and hands that to ReportBuilderManager
 * under a new Guid. Every later action takes that Guid from the route, first asks the manager for
 * the session state, and answers 404 when the session is unknown. File access goes through a
 * TechReportBuilderSessionRepository that the controller creates itself, which hands out a
 * per-session repository for the same Guid.
 */
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Profiles;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Welletec.Vertical.Reports.Builder;
using Welletec.Vertical.Web.Server.Configuration;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using ILogger = Serilog.ILogger;

namespace Welletec.Vertical.Web.Server.Documentation
{
    /// <summary>
    /// Контроллер API генератора пакетов ТД.
    /// </summary>
    [Route("/api/documentation/builder")]
    [ApiController]
    [Authorize]
    [SwaggerTag(@"Documentation builder")]
    internal class DocumentationBuilderController : ControllerBase
    {
        #region Private fields

        /// <summary>
        /// Name of the presentation model that PresentationModelLoader is asked for when a session
        /// starts.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_PRESENTATION_MODEL = @"ReportBuilderTree";

        [TechConstant]
        private readonly string _COMMON_TECHNOLOGY_TYPE = @"Технология";

        /// <summary>
        /// Type name that the package chosen for saving must be an instance of; any other object
        /// gives 404 in SaveReportBuilderSessionResult.
        /// </summary>
        [TechConstant]
        private readonly string _REPORTS_TD_SET_TYPE = @"Комплект ТД";

        /// <summary>
        /// Source of the tech-data objects, of the constants applied in the constructor, and of the
        /// dynamic-mode settings copied into each new session.
        /// </summary>
        private readonly ITechDataRepository _Repository;

        /// <summary>
        /// Holds the sessions; every action looks its session up here by the Guid from the route.
        /// </summary>
        private readonly ReportBuilderManager _ReportBuilderManager;

        /// <summary>
        /// Used only to open the Profile that supplies the presentation model and the builder
        /// configuration parameter.
        /// </summary>
        private readonly ProfilesClient _ProfilesClient;

        /// <summary>
        /// Created with new in the constructor rather than injected; it resolves a session Guid to
        /// the storage that holds that session's files.
        /// </summary>
        private readonly TechReportBuilderSessionRepository _ReportBuilderSessionRepository;

        #endregion

        #region Constructor

        /// <inheritdoc cref="DocumentationBuilderController"/>
        /// <param name="repository">Хранилище технологических данных.</param>
        /// <param name="reportBuilderManager">Генератор отчётов.</param>
        /// <param name="profilesClient">Клиент сервиса профилей.</param>
        public DocumentationBuilderController(
            ITechDataRepository repository,
            ReportBuilderManager reportBuilderManager,
            ProfilesClient profilesClient
            )
        {
            // The repository and the profiles client are both required; a null one makes
            // construction throw at once.
            _Repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _ProfilesClient = profilesClient ?? throw new ArgumentNullException(nameof(profilesClient));
            // Must come after _Repository is assigned, since it is read through it; the controller
            // itself is passed in, and its fields carry the TechConstant attribute.
            _Repository.Model.Constants.FillConstantFieldsValues(this);
            _ReportBuilderSessionRepository = new TechReportBuilderSessionRepository();
            _ReportBuilderManager = reportBuilderManager;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Запускает сессию генератора отчётов.
        /// </summary>
        /// <param name="reportBuilderContext">Контекст сборки отчёта.</param>
        /// <param name="cancellationToken">Токен отмены задачи.</param>
        [HttpPost("sessions/start")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<TechProcessDto>> StartReportBuilderSession([FromBody] ReportBuilderContextDto reportBuilderContext, CancellationToken cancellationToken)
        {
            // The profile is opened under the application id. Without it neither the presentation
            // model nor the configuration parameter can be read, so a null profile ends the
            // request with 404.
            Profile bearer = await Profile.OpenAsync(_ProfilesClient, VerticalEnvironment.ApplicationId, ct: cancellationToken);

            if (bearer == null)
            {
                return Problem(Resources.FailedToGetGlobalSettings, statusCode: StatusCodes.Status404NotFound);
            }

            // The database name taken from the request scopes both the presentation model lookup
            // and the first element of the configuration parameter path.
            var databaseName = HttpContext.GetDatabaseName();

            var presentationModel = await PresentationModelLoader.GetPresentationModel(bearer, databaseName, _REPORTS_PRESENTATION_MODEL, cancellationToken);

            if (presentationModel == null)
            {
                return Problem(Resources.FailedToReadReportBuilderPresentationModel, statusCode: StatusCodes.Status404NotFound);
            }

            // The configuration is read from the three-part path made of the database name,
            // "Documentation" and "BuilderConfiguration"; a missing parameter gives 404 before any
            // objects are fetched.
            Welletec.Common.Web.Profiles.ProfileParameter configParam = await bearer.GetParameterAsync(new List<string> { databaseName, "Documentation", "BuilderConfiguration" }, cancellationToken);

            if (configParam == null)
            { 
                return Problem(Resources.FailedToGetReportBuilderConfiguration, statusCode: StatusCodes.Status404NotFound);
            }

            // Both objects are fetched in one call. A missing DocumentsPackageId is replaced by
            // the default value of its type, so the lookup still runs and the package name stays
            // null when nothing matches.
            var env = await _Repository.Objects.GetByIds(new[] { reportBuilderContext.DocumentsPackageId.GetValueOrDefault(), reportBuilderContext.TechnologyId }, cancellationToken);

            // An object the repository did not return leaves docsPackage or technology null, and
            // the ?. in the context below turns that into a null name instead of an exception.
            var docsPackage = env.FirstOrDefault(obj => obj.Id == reportBuilderContext.DocumentsPackageId);
            var technology = env.FirstOrDefault(obj => obj.Id == reportBuilderContext.TechnologyId);

            // GetValueAs<string> turns the parameter into the builder configuration name passed as
            // Configuration. In the input data, the access token is the Authorization header with
            // "Bearer " removed, so "Bearer abc123" becomes "abc123". Each dynamic-mode parameter
            // is copied with its Type cast to int.
            var builderConfigName = configParam.GetValueAs<string>();
            // The session key is generated on the server, not taken from the client.
            var sessionId = Guid.NewGuid();

            // собираем входные данные для сборки документации
            var inputData = new ReportBuilderSessionInputData
            {
                AccessToken = HttpContext.GetAuthorization().Replace("Bearer ", string.Empty),
                ServerIdentifier = HttpContext.RequestServices.GetRequiredService<IServerConfig>().Identifier,
                PresentationModel = presentationModel,
                ReportBuilderContext = new ReportBuilderContextExDto
                {
                    DocumentsPackageId = reportBuilderContext.DocumentsPackageId,
                    DocumentsPackageName = docsPackage?.Name,
                    MainObjectId = reportBuilderContext.MainObjectId,
                    Parameters = reportBuilderContext.Parameters,
                    TechnologyId = reportBuilderContext.TechnologyId,
                    TechnologyName = technology?.Name,
                    DynamicModeSettings = new TechDataDynamicModeSettingsDto
                    {
                        RuleId = _Repository.Context.DynamicModeSettings.RuleId,
                        FinalProductId = _Repository.Context.DynamicModeSettings.FinalProductId,
                        Parameters = _Repository.Context.DynamicModeSettings.Parameters.Select(item => new TechDataDynamicModeParameterDto
                        {
                            Id = item.Id,
                            Type = (int) item.Type,
                            Value = item.Value,
                        }).ToList()
                    },
                },
                Configuration = builderConfigName
            };

            // The returned state carries the session Id that the other routes expect in their
            // path.
            var session = _ReportBuilderManager.StartSession(sessionId, inputData);

            return Ok(session?.GetState());
        }

        /// <summary>
        /// Возвращает состояние сессии генератора отчётов.
        /// </summary>
        /// <param name="id">Идентификатор сессии.</param>
        /// <param name="cancellationToken">Токен отмены задачи.</param>
        [HttpPost("sessions/{id:guid}/get-state")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<TechProcessDto>> GetReportBuilderSessionState([FromRoute] string id, CancellationToken cancellationToken)
        {
            // The guid route constraint lets only well-formed ids reach this action, so Guid.Parse
            // succeeds here. The state is returned as it is, whatever stage the session has
            // reached.
            var session = _ReportBuilderManager.GetSessionState(Guid.Parse(id));

            if (session == null)
            {
                return Problem(Resources.BuildReportSessionNotFound, statusCode: StatusCodes.Status404NotFound);
            }

            return Ok(session);
        }

        /// <summary>
        /// Возвращает результат сессии генератора отчётов.
        /// </summary>
        /// <param name="id">Идентификатор сессии.</param>
        /// <param name="cancellationToken">Токен отмены задачи.</param>
        [HttpPost("sessions/{id:guid}/get-result")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<TechProcessDto>> GetReportBuilderSessionResult([FromRoute] string id, CancellationToken cancellationToken)
        {
            // Unlike preview and save, this action does not check whether the session has
            // completed. Only the table of contents, read from the per-session repository for the
            // same Guid, decides the answer, and a missing one gives 404.
            var session = _ReportBuilderManager.GetSessionState(Guid.Parse(id));

            if (session == null)
            {
                return Problem(Resources.BuildReportSessionNotFound, statusCode: StatusCodes.Status404NotFound);
            }

            var result = await _ReportBuilderSessionRepository.GetSessionRepository(Guid.Parse(id)).GetTableOfContents(cancellationToken);

            if (result == null)
            {
                return Problem(Resources.ReportsTableOfContentsMissing, statusCode: StatusCodes.Status404NotFound);
            }

            // Flattens the file names of every document and keeps those ending in ".pdf",
            // case-sensitively and without removing duplicates. For example, documents listing
            // [a.pdf, a.docx] and [b.pdf] give [a.pdf, b.pdf].
            var files = result.Documents.SelectMany(doc => doc.FileNames)
                                        .Where(item => item.EndsWith(".pdf"))
                                        .ToList();
            return Ok(files);
        }

        /// <summary>
        /// Возвращает предварительный просмотр результата сессии генератора отчётов.
        /// </summary>
        /// <param name="id">Идентификатор сессии.</param>
        /// <param name="reportName">Имя файла отчёта.</param>
        /// <param name="cancellationToken">Токен отмены задачи.</param>
        [HttpPost("sessions/{id:guid}/get-preview")]
        [Consumes("text/plain")]
        [Produces("application/pdf")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetReportBuilderSessionPreview([FromRoute] string id, [FromBody] string reportName, CancellationToken cancellationToken)
        {
            var session = _ReportBuilderManager.GetSessionState(Guid.Parse(id));

            if (session == null)
            {
                return Problem(Resources.BuildReportSessionNotFound, statusCode: StatusCodes.Status404NotFound);
            }

            // Relies on the order of the TechProcessState values: any state at or after Completed
            // may be previewed, and earlier states get 500.
            if (session.State < TechProcessState.Completed)
            {
                return Problem(Resources.ReportBuilderSessionIsNotCompleted, statusCode: StatusCodes.Status500InternalServerError);
            }

            try
            {
                var sessionRepository = _ReportBuilderSessionRepository.GetSessionRepository(Guid.Parse(id));
                var sessionFiles = await sessionRepository.GetFilesNames(cancellationToken);

                // Only a name found in the session's own file list is passed to OpenFile; an empty
                // body or an unlisted name gives 404 with no message.
                if (string.IsNullOrEmpty(reportName) || !sessionFiles.Contains(reportName))
                {
                    return Problem(statusCode: StatusCodes.Status404NotFound);
                }

                var stream = sessionRepository.OpenFile(reportName);

                // FileStreamResult takes ownership of the stream and disposes it after the
                // response is written.
                return new FileStreamResult(stream, "application/pdf");
            }
            catch (NotFoundException exc)
            {
                // A NotFoundException from the session storage maps to 404 and any other exception
                // maps to 500, both carrying the exception message.
                return Problem(exc.Message, statusCode: StatusCodes.Status404NotFound);
            }
            catch (Exception exc)
            {
                return Problem(exc.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// Возвращает архив с результатами сборки документации.
        /// </summary>
        /// <param name="id">Идентификатор сессии сборщика документации.</param>
        /// <param name="cancellationToken">Токен отмены выполнения задачи.</param>
        /// <response code="200">Запрос выполнен успешно.</response>
        /// <response code="404">Сессия не найдена.</response>
        /// <response code="500">Произошла внутренняя ошибка.</response>
        [HttpPost("sessions/{id:guid}/get-all-previews")]
        [Consumes("application/json")]
        [Produces("application/zip")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(NoContentResult), StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetReportBuilderSessionAllPreviews([FromRoute] string id, CancellationToken cancellationToken)
        {
            // Uses the same lookup and the same ordered completion rule as the single-file
            // preview.
            var session = _ReportBuilderManager.GetSessionState(Guid.Parse(id));

            if (session == null)
            {
                return Problem(Resources.BuildReportSessionNotFound, statusCode: StatusCodes.Status404NotFound);
            }

            if (session.State < TechProcessState.Completed)
            {
                return Problem(Resources.ReportBuilderSessionIsNotCompleted, statusCode: StatusCodes.Status500InternalServerError);
            }

            var repository = _ReportBuilderSessionRepository.GetSessionRepository(Guid.Parse(id));
            // Only distinct ".pdf" names go into the archive, so a name listed twice is archived
            // once. An empty list returns 204 before any archive is built.
            var files = (await repository.GetFilesNames(cancellationToken)).Where(item => item.EndsWith(".pdf")).Distinct().ToArray();

            if (!files.Any())
            {
                return NoContent();
            }
            // Fixed archive name inside the session storage; the archive is written and then read
            // back under this same name.
            var zipFileName = "previews.zip";

            try
            {
                // The archive is built through the shared repository keyed by session.Id, then
                // opened through the per-session repository for the route id. This relies on both
                // ids resolving to the same storage.
                await _ReportBuilderSessionRepository.CreateSessionFilesArchive(session.Id, zipFileName, files, cancellationToken);

                var stream = repository.OpenFile(zipFileName);

                return new FileStreamResult(stream, "application/zip");
            }
            catch (NotFoundException exc)
            {
                return Problem(exc.Message, statusCode: StatusCodes.Status404NotFound);
            }
            catch (Exception exc)
            {
                return Problem(exc.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
        }

        /// <summary>
        /// Останавливает сессию генератора отчётов.
        /// </summary>
        /// <param name="id">Идентификатор сессии.</param>
        /// <param name="cancellationToken">Токен отмены задачи.</param>
        [HttpPost("sessions/{id:guid}/stop")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> StopReportBuilderSession([FromRoute] string id, CancellationToken cancellationToken)
        {
            var session = _ReportBuilderManager.GetSessionState(Guid.Parse(id));

            if (session == null)
            {
                return Problem(Resources.BuildReportSessionNotFound, statusCode: StatusCodes.Status404NotFound);
            }

            // The lookup above turns an unknown id into 404 before StopSession is called; nothing
            // returned by the stop is inspected, and the response is a plain 200.
            _ReportBuilderManager.StopSession(Guid.Parse(id));

            return Ok();
        }

        /// <summary>
        /// Сохраняет результат сессии генератора отчётов в пакете документации.
        /// </summary>
        /// <param name="id">Идентификатор сессии.</param>
        /// <param name="saveParams">Параметры сессии.</param>
        /// <param name="cancellationToken">Токен отмены задачи.</param>
        [HttpPost("sessions/{id:guid}/save")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<List<LogEntryDto>>> SaveReportBuilderSessionResult([FromRoute] string id, [FromBody] SaveReportBuilderSessionResultDto saveParams, CancellationToken cancellationToken)
        {
            var session = _ReportBuilderManager.GetSessionState(Guid.Parse(id));

            if (session == null)
            {
                return Problem(Resources.BuildReportSessionNotFound, statusCode: StatusCodes.Status404NotFound);
            }

            // Saving is stricter than preview: the state must equal Completed exactly, not merely
            // come after it in the enum order.
            if (session.State != TechProcessState.Completed)
            {
                return Problem(Resources.ReportBuilderSessionIsNotCompleted, statusCode: StatusCodes.Status500InternalServerError);
            }

            var docsPackageObject = await _Repository.Objects.GetById(saveParams.PackageId, cancellationToken);

            // The target package must exist and be an instance of the _REPORTS_TD_SET_TYPE type;
            // otherwise the action returns 404 before anything is loaded or written.
            if (docsPackageObject == null || !docsPackageObject.IsInstanceOf(_REPORTS_TD_SET_TYPE))
            {
                return Problem(Resources.NotFoundObjectById, statusCode: StatusCodes.Status404NotFound);
            }

            try
            {
                var docsPackage = await DocumentsPackage.Load(docsPackageObject, cancellationToken);

                // The writer reads from the session's storage and writes into the loaded package
                // in the requested file formats; the log entries it returns become the response
                // body.
                var resultWriter = new ReportBuilderResultsWriter(_ReportBuilderSessionRepository.GetSessionRepository(session.Id), docsPackage);
                var logs = await resultWriter.WriteResults(saveParams.FileFormats, cancellationToken);

                return Ok(logs);
            }
            catch (NotFoundException exc)
            {
                return Problem(exc.Message, statusCode: StatusCodes.Status404NotFound);
            }
            catch (Exception exc)
            {
                return Problem(exc.Message, statusCode: StatusCodes.Status500InternalServerError);
            }
        }

        #endregion
    }
}
