/*
 * Exposes an authorized HTTP API for assigning designations to documents in a documentation
 * package. Every endpoint that takes a package id loads the object from the repository first. It
 * answers 404 when the object is missing or is not of the configured set type, and 500 when the
 * object is read-only. Session endpoints delegate to the shared designations manager, which keeps
 * sessions keyed by GUID: start creates one and returns its state, while get-state and stop look
 * it up by id. Register and restore build a fresh processor per request and turn its log into the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welletec;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Swagger;
using Welletec.Vertical.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Vertical.Web.Server;

[Route("/api/documentation/designations")]
[ApiController]
[Authorize]
[SwaggerTag("Documentation designations")]
class DocumentationDesignationsController : ControllerBase
{

	/// <summary>
	/// Owns the designation sessions; start, get-state and stop all go through this instance, so a
	/// session id is only meaningful to it.
	/// </summary>
	private readonly DocumentsDesignationManager _DesignationsManager;
	/// <summary>
	/// Passed only into the input-data factory when a session starts; it is not null-checked here,
	/// unlike the other two dependencies.
	/// </summary>
	private readonly ProfilesClient              _ProfilesClient;
	private readonly ITechDataRepository         _Repository;
	#region Константы
	/// <summary>
	/// Class-name string tested with IsInstanceOf by the register, restore and session-start
	/// endpoints.
	/// </summary>
	[TechConstant]
	private readonly string _REPORTS_TD_SET_LINK_TYPE = "Комплект ТД";
	[TechConstant]
	private readonly string _REPORTS_TD_SET_TYPE  = "Комплект ТД";

	#endregion

	public DocumentationDesignationsController(ITechDataRepository repository, ProfilesClient profilesClient, DocumentsDesignationManager designationsManager)
	{
		_Repository     = repository ?? throw new ArgumentNullException(nameof(repository));
		_ProfilesClient = profilesClient;
		_DesignationsManager  = designationsManager ?? throw new ArgumentNullException(nameof(designationsManager));
		// Runs after the field initializers, so any value it writes into the [TechConstant] fields
		// replaces their initial strings.
		_Repository.Model.Constants.FillConstantFieldsValues(this);
	}

	[HttpPost("sessions/start")]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(200)]
	[ProducesResponseType(typeof(ProblemDetails), 404)]
	[ProducesResponseType(typeof(ProblemDetails), 500)]
	public async Task<ActionResult<TechProcessDto>> StartDocumentsDesignationSession([FromBody] DesignationsSessionParametersDto parameters, CancellationToken cancellationToken)
	{
		// A new factory per request; it builds the session input from the package, the current
		// HTTP context and the profiles client.
		ReportBuilderSessionInputDataFactory creator  = new ReportBuilderSessionInputDataFactory();
		ITechObject                          package = await _Repository.Objects.GetById(parameters.DocumentsPackageId, cancellationToken);
		// A missing object and an object of the wrong type both get the same 404 message, so the
		// client cannot tell them apart.
		if (package is null || !package.IsInstanceOf(_REPORTS_TD_SET_TYPE))
		{
			return Problem(Resources.NotFoundObjectById, statusCode: 404);
		}
		if (package.IsReadOnly)
		{
			return Problem(string.Format(Resources.Object_IsReadonly, package.Name), statusCode: 500);
		}

		// Any exception while building input data or starting the session becomes a 500 whose
		// detail is the exception message.
		try
		{
			ReportBuilderSessionInputData data = await creator.CreateBuilderInputData(package, HttpContext, _ProfilesClient, cancellationToken);
			DocumentsDesignationSession   es   = _DesignationsManager.StartSession(data, package, parameters.Action);
			// If StartSession returns null, the null-conditional passes null to Ok rather than
			// throwing.
			return Ok(es?.GetState());
		}
		catch (Exception ex)
		{
			return Problem(ex.Message, statusCode: 500);
		}
	}

	[HttpPost("sessions/{id:guid}/get-state")]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(200)]
	[ProducesResponseType(typeof(ProblemDetails), 404)]
	[ProducesResponseType(typeof(ProblemDetails), 500)]
	public async Task<ActionResult<TechProcessDto>> GetReportBuilderSessionState([FromRoute] string id, CancellationToken cancellationToken)
	{
		// The {id:guid} route constraint stops non-GUID ids from matching this action, so Parse
		// receives only GUID-shaped text.
		TechProcessDto state = _DesignationsManager.GetSessionState(Guid.Parse(id));
		if (state is null)
		{
			return Problem(Resources.BuildReportSessionNotFound, statusCode: 404);
		}

		return Ok(state);
	}

	[HttpPost("sessions/{id:guid}/stop")]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(200)]
	[ProducesResponseType(typeof(ProblemDetails), 404)]
	[ProducesResponseType(typeof(ProblemDetails), 500)]
	public async Task<ActionResult> StopReportBuilderSession([FromRoute] string id, CancellationToken cancellationToken)
	{
		// Looks the session up first only to return 404 for an unknown id; StopSession is called
		// just when a state exists.
		TechProcessDto state = _DesignationsManager.GetSessionState(Guid.Parse(id));
		if (state is null)
		{
			return Problem(Resources.BuildReportSessionNotFound, statusCode: 404);
		}

		_DesignationsManager.StopSession(Guid.Parse(id));
		return Ok();
	}

	[HttpPost("register-designations")]
	[Consumes("application/json")]
	[Produces("text/plain")]
	[ProducesResponseType(typeof(string), 200)]
	[ProducesResponseType(typeof(ProblemDetails), 404)]
	[ProducesResponseType(typeof(ProblemDetails), 500)]
	public async Task<ActionResult<string>> RegisterDesignations([FromBody] RegisterDesignationsRequestDto data, CancellationToken cancellationToken)
	{
		ITechObject package = await _Repository.Objects.GetById(data.DocumentsPackageId, cancellationToken);
		if (package is null || !package.IsInstanceOf(_REPORTS_TD_SET_TYPE))
		{
			return Problem(Resources.NotFoundObjectById, statusCode: 404);
		}
		if (package.IsReadOnly)
		{
			return Problem(string.Format(Resources.Object_IsReadonly, package.Name), statusCode: 500);
		}

		DocumentsDesignationsProcessor    processor = new DocumentsDesignationsProcessor(package);
		try
		{
			// The whole log is returned, whatever the entry levels; failures surface only as
			// thrown exceptions.
			List<LogEntry> log = await processor.RegisterDesignations(cancellationToken);
			StringBuilder  sb  = new StringBuilder();
			foreach (LogEntry entry in log)
			{
				// Each entry becomes two lines, the message and then the description indented by
				// four spaces; Message "A" with Description "B" gives "A", a line break, "    B",
				// a line break.
				sb.AppendLine(entry.Message)
				  .Append("    ")
				  .AppendLine(entry.Description);
			}

			return Ok(sb.ToString());
		}
		catch (Exception ex)
		{
			return Problem(statusCode: 500, detail: ex.Message);
		}
	}

	[HttpPost("restore-designations")]
	[Consumes("application/json")]
	[Produces("application/json")]
	[ProducesResponseType(200)]
	[ProducesResponseType(typeof(ProblemDetails), 404)]
	[ProducesResponseType(typeof(ProblemDetails), 500)]
	public async Task<ActionResult> RestoreDesignations([FromBody] RestoreDesignationsRequestDto data, CancellationToken cancellationToken)
	{
		ITechObject package = await _Repository.Objects.GetById(data.DocumentsPackageId, cancellationToken);
		if (package is null || !package.IsInstanceOf(_REPORTS_TD_SET_TYPE))
		{
			return Problem(Resources.NotFoundObjectById, statusCode: 404);
		}
		if (package.IsReadOnly)
		{
			return Problem(string.Format(Resources.Object_IsReadonly, package.Name), statusCode: 500);
		}

		DocumentsDesignationsProcessor    processor = new DocumentsDesignationsProcessor(package);
		try
		{
			List<LogEntry> log       = await processor.RestoreDesignations(cancellationToken);
			// Only Critical and Error entries count as failure; entries of any other level are
			// dropped and do not affect the result.
			List<LogEntry> errors = log.Where(entry => entry.Level is LogEntryLevel.Critical or LogEntryLevel.Error).ToList();
			if (errors.Any())
			{
				StringBuilder sb  = new StringBuilder();
				foreach (LogEntry entry in errors)
				{
					sb.AppendLine(entry.Message)
					  .Append("    ")
					  .AppendLine(entry.Description);
				}

				// The error entries are formatted as message plus indented description and
				// returned as the detail of a 500 problem.
				return Problem(sb.ToString(), statusCode: 500);
			}
		}
		catch (Exception ex)
		{
			return Problem(statusCode: 500, detail: ex.Message);
		}

		// Reached only when restoring threw nothing and logged no Critical or Error entry; the OK
		// response has no body.
		return Ok();
	}

	private LogEntryDto Convert(LogEntry source)
	{
		return new LogEntryDto()
			   {
				   Description = source.Description,
				   Level       = source.Level,
				   Message     = source.Message,
				   Time        = source.Time,
			   };
	}
}
