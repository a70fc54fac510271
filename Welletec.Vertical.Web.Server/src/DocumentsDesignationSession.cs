/*
 * Runs one designation job for a package of documents in two stages. First a report builder
 * session is started. When that session raises Complete, the table of contents it produced is read
 * and handed to a documents designation processor on a background task. Start subscribes to the
 * builder session's Complete and Faulted events, and whichever handler runs first unsubscribes
 * both. The session state and a concurrent log queue are shared between request threads and the
 * background task, and GetState returns a snapshot of them. Stop cancels the background chain,
 * waits for it and then disposes the session.
 */
namespace Welletec.Vertical.Web.Server;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Extensions;
using Welletec.Vertical.Core;
using Welletec.Vertical.Reports.Builder;

/// <summary>
/// Сессия формирования обозначений в пакете документов ТД
/// </summary>
internal class DocumentsDesignationSession : IDisposable, ITechProcess
{
	#region Поля

	/// <summary>
	/// Тип отчета регистрационной карточки
	/// </summary>
	[TechConstant]
	protected readonly string _REPORTS_REGISTRATION_CARD_TYPE = "Регистрационная карточка документа ТД";

	/// <summary>
	/// Тип связи отчета регистрационной карточки с документом
	/// </summary>
	[TechConstant]
	protected readonly string _REPORTS_REGISTRATION_CARD_LINK_TYPE = "Регистрация документа ТД";

	/// <summary>
	/// Пакет документов
	/// </summary>
	protected readonly ITechObject _Package;

	/// <summary>
	/// Входные данные сессии ReportBuilder
	/// </summary>
	protected readonly ReportBuilderSessionInputData _ReportBuilderSessionInputData;

	/// <summary>
	/// Репозитарий
	/// </summary>
	protected readonly ITechDataRepository _Repository;

	/// <summary>
	/// Журнал задачи
	/// </summary>
	// The background task adds to the log while requests read it; a concurrent queue is
	// enumerated as a snapshot.
	protected readonly ConcurrentQueue<LogEntry> _TaskLogEntries = new();

	/// <summary>
	/// Состояние процесса
	/// </summary>
	protected TechProcessState _TaskState;

	/// <summary>
	/// Маркер отмены
	/// </summary>
	private readonly CancellationTokenSource _CancellationTokenSource;

	/// <summary>
	/// Управляющий сессиями ReportBuilder
	/// </summary>
	private readonly ReportBuilderManager _ReportBuilderManager;

	/// <summary>
	/// Требуемое к выполнению действие
	/// </summary>
	private readonly DesignationSessionAction _RequiredAction;

	/// <summary>
	/// Задача обработки обозначений
	/// </summary>
	private Task _Task;

	#endregion

	#region Конструктор

	/// <summary>
	/// .ctor
	/// </summary>
	public DocumentsDesignationSession(Guid sessionId, ReportBuilderSessionInputData inputData, ITechObject package, ReportBuilderManager reportBuilderManager, DesignationSessionAction requiredAction)
	{
		// Both of these arguments are checked before package, so a null inputData or manager
		// throws ArgumentNullException even when package is also null.
		this._ReportBuilderSessionInputData = inputData ?? throw new ArgumentNullException(nameof(inputData));
		this._Package = package;
		this._Repository = package?.Repository;
		this._ReportBuilderManager = reportBuilderManager ?? throw new ArgumentNullException(nameof(reportBuilderManager));
		this._RequiredAction = requiredAction;
		// The package check comes after the assignments, so _Repository may be null until this
		// point; the repository is used only after it.
		if (package == null)
		{
			throw new InvalidOperationException(Resources.DocumentsPackageExpected);
		}
		this.SessionId = sessionId;
		this.DateStart = DateTime.Now;
		this._CancellationTokenSource = new CancellationTokenSource();
		// Needs a non-null repository, which the check above ensures; the session object itself is
		// passed in, and it carries the two fields marked [TechConstant].
		this._Repository.Model.Constants.FillConstantFieldsValues(this);
	}

	#endregion

	#region Свойства

	/// <summary>
	/// Дата начала процесса
	/// </summary>
	public DateTime DateStart { get; }

	/// <summary>
	/// Id сессии
	/// </summary>
	public Guid SessionId { get; }

	#endregion

	#region Методы (public)

	/// <summary>
	/// Освобождает все ресурсы, занятые объектом сессии
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Получения состояния сессии
	/// </summary>
	public TechProcessDto GetState()
	{
		return new TechProcessDto
		{
			Id = this.SessionId,
			StateDescription = this._TaskState.GetDisplayName(),
			State = this._TaskState,
			LogEntries = this._TaskLogEntries.Select(Convert).ToList()
		};
	}

	/// <summary>
	/// Запуск сессии
	/// </summary>
	public void Start()
	{
		// Only a running session is ignored; a completed or faulted one starts a new builder
		// session under the same SessionId, and its log is cleared.
		if (this._TaskState == TechProcessState.Running)
		{
			return;
		}
		// Designation processing does not begin here: it waits for the builder session to raise
		// Complete, which is handled by ProcessDesignations(object, EventArgs).
		var session = this._ReportBuilderManager.StartSession(this.SessionId, this._ReportBuilderSessionInputData);
		session.Complete += this.ProcessDesignations;
		session.Faulted += this.OnBuilderSessionFaulted;
		this._TaskLogEntries.Clear();
		this._TaskState = TechProcessState.Running;
		this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Information, Resources.ReportBuilderStarted, string.Empty, LogEntryDisplayMethod.None));
	}

	/// <summary>
	/// Остановка сессии
	/// </summary>
	public void Stop()
	{
		// Any call after cancellation has been requested returns at once.
		if (this._CancellationTokenSource.IsCancellationRequested)
		{
			return;
		}
		this._ReportBuilderManager.StopSession(this.SessionId);
		// _Task is set only after the builder session has completed; before that, Stop only stops
		// the builder session.
		if (this._Task != null)
		{
			this._CancellationTokenSource.Cancel();
			// The processing task is waited for, so it has ended before the log is cleared and the
			// token source is disposed.
			((IAsyncResult)this._Task).AsyncWaitHandle.WaitOne();
			// Task.Dispose is allowed only on a finished task, and the wait above ensures the task
			// has finished.
			if (this._Task.IsCompleted)
				this._Task.Dispose();
			this._TaskLogEntries.Clear();
		}
		this._TaskState = TechProcessState.Stopped;
		// Stop ends the session for good: the token source is disposed, so cancellation cannot be
		// requested again.
		this.Dispose();
	}

	#endregion

	#region Методы (protected)

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			this._CancellationTokenSource.Dispose();
		}
	}

	/// <summary>
	/// A new repository helper is created on each call, and the files are looked up by SessionId,
	/// the same id given to the report builder session.
	/// </summary>
	protected ReportBuilderRepository GetFilesRepository()
	{
		TechReportBuilderSessionRepository techReportBuilderSessionRepository = new TechReportBuilderSessionRepository();
		return techReportBuilderSessionRepository.GetSessionRepository(this.SessionId);
	}

	#endregion

	#region Методы (private)

	/// <summary>
	/// Обработка обозначений документов в пакете
	/// </summary>
	/// <param name="cancellationToken">Токен отмены</param>
	private async Task ProcessDesignations(CancellationToken cancellationToken)
	{
		// The read uses CancellationToken.None, so Stop cannot interrupt it. It sits outside the
		// try, so a missing table of contents fails the task without the error entry that the
		// catch below would log.
		TechReportBuilderResultsDto result = await this.GetFilesRepository().GetTableOfContents(CancellationToken.None);
		if (result == null)
		{
			throw new InvalidOperationException(Resources.ReportTableOfContentsMissing);
		}
		DocumentsDesignationsProcessor processor = new DocumentsDesignationsProcessor(this._Package);
		try
		{
			// Each step's entries are queued before the next step starts. AssignAndRegister
			// generates designations, then registers them; UpdateDocumentsList only updates;
			// RegisterDesignations updates, then registers. Any other value does nothing, and the
			// task ends successfully.
			switch (this._RequiredAction)
			{
				case DesignationSessionAction.AssignAndRegister:
					foreach (var logEntry in await processor.GenerateDesignations(result, cancellationToken))
					{
						this._TaskLogEntries.Enqueue(logEntry);
					}
					foreach (var logEntry in await processor.RegisterDesignations(cancellationToken))
					{
						this._TaskLogEntries.Enqueue(logEntry);
					}
					break;
				case DesignationSessionAction.UpdateDocumentsList:
					foreach (var logEntry in await processor.UpdateDocumentsList(result, cancellationToken))
					{
						this._TaskLogEntries.Enqueue(logEntry);
					}
					break;
				case DesignationSessionAction.RegisterDesignations:
					foreach (var logEntry in await processor.UpdateDocumentsList(result, cancellationToken))
					{
						this._TaskLogEntries.Enqueue(logEntry);
					}
					foreach (var logEntry in await processor.RegisterDesignations(cancellationToken))
					{
						this._TaskLogEntries.Enqueue(logEntry);
					}
					break;
				default:
					break;
			}
		}
		catch (Exception exception)
		{
			// Every exception, cancellation included, is logged here with its message and replaced
			// by a new exception carrying only the resource text, so the background task ends
			// faulted and the continuation sets CompleteWithErrors.
			this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Error, Resources.DesignationsProcessingFailed, exception.Message, LogEntryDisplayMethod.None));
			throw new InvalidOperationException(Resources.DesignationsProcessingFailed);
		}
	}

	/// <summary>
	/// Only description, level, message and time are copied; the display method is not carried into
	/// the result.
	/// </summary>
	private LogEntryDto Convert(LogEntry source)
	{
		return new LogEntryDto()
		{
			Description = source.Description,
			Level = source.Level,
			Message = source.Message,
			Time = source.Time,
		};
	}

	/// <summary>
	/// Handler for the builder session's Complete event. Unsubscribing first means a repeated
	/// Complete or a later Faulted does not reach this session again.
	/// </summary>
	private void ProcessDesignations(object sender, EventArgs e)
	{
		this.UnSubscribeReportBuilderSession();
		this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Information, Resources.ReportBuilderSessionComplete, this._ReportBuilderManager.GetSessionState(this.SessionId)?.StateDescription ?? string.Empty, LogEntryDisplayMethod.None));
		this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Information, Resources.DesignationsProcessingStarted, string.Empty, LogEntryDisplayMethod.None));
		try
		{
			// _Task holds the last continuation of the chain, so Stop waits for processing and for
			// both log-writing continuations to finish.
			this._Task = Task.Run(async () =>
			{
				// The state is checked again on the pool thread. A session whose state changed
				// after Complete was raised skips processing but still runs both continuations.
				if (this._TaskState == TechProcessState.Running)
				{
					await this.ProcessDesignations(this._CancellationTokenSource.Token);
				}
			})
			.ContinueWith((task) =>
			{
				// This continuation runs whatever the outcome, and it stops the builder session in
				// every case.
				this._ReportBuilderManager.StopSession(this.SessionId);
				if (task.IsCompletedSuccessfully)
				{
					this._TaskState = TechProcessState.Completed;
					this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Information, Resources.DesignationsProcessingComplete, string.Empty, LogEntryDisplayMethod.None));
				}
				else if (task.IsFaulted || task.IsCanceled)
				{
					// Example: a canceled task with no Error or Critical entries becomes Stopped.
					// The same task with one Error entry in the log, or any faulted task, becomes
					// CompleteWithErrors.
					this._TaskState = task.IsFaulted || this._TaskLogEntries.Any(entry => entry.Level is LogEntryLevel.Error or LogEntryLevel.Critical) ? TechProcessState.CompleteWithErrors : TechProcessState.Stopped;
					var message = task.Exception?.Message ?? Resources.DesignationsProcessingFailed;
					this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Error, message, string.Empty, LogEntryDisplayMethod.None));
				}
			})
			.ContinueWith((task) =>
			{
				// The summary is based on the whole log, not on the task outcome. A successful run
				// whose processor queued one Error entry keeps the state Completed but ends with
				// the CompleteWithErrors message.
				var message = this._TaskLogEntries.Any(entry => entry.Level is LogEntryLevel.Error or LogEntryLevel.Critical) ? Resources.CompleteWithErrors : Resources.CompleteSuccessfully;
				this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Information, Resources.DesignationsProcessingComplete, message, LogEntryDisplayMethod.None));
			});
		}
		catch (Exception exception)
		{
			// Reached only if building the task chain throws; exceptions inside the tasks are
			// handled by the continuations.
			this._TaskState = TechProcessState.CompleteWithErrors;
			this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Error, exception.Message, string.Empty, LogEntryDisplayMethod.None));
		}
	}

	/// <summary>
	/// Handler for the builder session's Faulted event; the designation task is never started on
	/// this path.
	/// </summary>
	private void OnBuilderSessionFaulted(object sender, EventArgs e)
	{
		this.UnSubscribeReportBuilderSession();
		this._TaskState = TechProcessState.CompleteWithErrors;
		// The builder state description is read before StopSession is called below.
		this._TaskLogEntries.Enqueue(new LogEntry(nameof(DocumentsDesignationSession), LogEntryLevel.Error, Resources.ReportBuilderSessionFaulted, this._ReportBuilderManager.GetSessionState(this.SessionId)?.StateDescription ?? string.Empty, LogEntryDisplayMethod.None));
		this._ReportBuilderManager.StopSession(this.SessionId);
	}

	private void UnSubscribeReportBuilderSession()
	{
		// If the manager no longer returns the session, no handlers are removed.
		var session = this._ReportBuilderManager.GetSession(this.SessionId);
		if (session != null)
		{
			session.Complete -= this.ProcessDesignations;
			session.Faulted -= this.OnBuilderSessionFaulted;
		}
	}

	#endregion

	#region Реализация ITechProcess
	/// <summary>
	/// The explicit ITechProcess members forward to the public ones, and the interface Id is the
	/// SessionId.
	/// </summary>
	DateTime ITechProcess.DateStart => this.DateStart;

	Guid ITechProcess.Id => this.SessionId;

	TechProcessDto ITechProcess.GetState()
	{
		return this.GetState();
	}

	void ITechProcess.Start()
	{
		this.Start();
	}

	void ITechProcess.Stop()
	{
		this.Stop();
	}
    #endregion
}
