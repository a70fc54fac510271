/*
 * Runs one report build in a separate child process and tracks its progress. Start writes the
 * session's inputs into a per-session repository and launches the report builder with that
 * repository's path. It then collects each JSON log line from the builder's standard output into a
 * shared list. When the process exits, a continuation derives the final state, appends any error
 * text and raises Complete or Faulted. Stop kills the process, clears the log and session data,
 * and marks the session so the continuation only records Cancelled. The log list is locked for
 * every access, because the output handler, the continuation and GetState callers run on different
 * threads.
 */
using Welletec.Extensions;
using Welletec.Vertical.Core;
using Welletec.Vertical.Reports.Builder;
using Welletec.Vertical.Web.Administration.ReportBuilding;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace Welletec.Vertical.Web.Server
{
    /// <summary>
    /// Сессия процесса построения отчета
    /// </summary>
    class ReportBuilderSession : IDisposable, ITechProcess
    {
        /// <summary>
        /// Входные данные
        /// </summary>
        private readonly ReportBuilderSessionInputData _ReportBuilderSessionInputData;

        /// <summary>
        /// Репозитоьрий сессии
        /// </summary>
        private readonly TechReportBuilderSessionRepository _ReportBuilderSessionRepository;

        /// <summary>
        /// Процесс сборки отчета
        /// </summary>
        private Process? _Process = null;

        /// <summary>
        /// Состояние задачи
        /// </summary>
        private TechProcessState _TaskState = TechProcessState.NotStarted;

        /// <summary>
        /// Элементы записи журналов, генерируемых в процессе сборки отчета
        /// </summary>
        private readonly List<LogEntryDto> _TaskLogEntries = new();

        /// <summary>
        /// Признак остановки сборки через Stop
        /// </summary>
        private volatile bool _Stopped = false;

        /// <summary>
        /// Конструктор класса <see cref="ReportBuilderSession"/>
        /// </summary>
        /// <param name="sessionId"> Идентификатор сессии </param>
        /// <param name="reportBuilderSessionInputData"> Входные сесии сборки отчета </param>
        /// <param name="sessionRepository"> Репозиторий рабочей сессии для сборки отчета </param>
        public ReportBuilderSession(Guid sessionId, ReportBuilderSessionInputData reportBuilderSessionInputData, TechReportBuilderSessionRepository sessionRepository)
        {
            _ReportBuilderSessionInputData = reportBuilderSessionInputData;
            _ReportBuilderSessionRepository = sessionRepository;

            SessionId = sessionId;

            // DateStart records construction time, so it stays the same however many times Start
            // is called.
            DateStart = DateTime.Now;
            _TaskState = TechProcessState.NotStarted;
        }

        /// <summary>
        /// Событие, возникающее при успешном построении отчета
        /// </summary>
        public event EventHandler<EventArgs> Complete = default!;

        /// <summary>
        /// Событие, возникающее при ошибке сборки отчета
        /// </summary>
        public event EventHandler<EventArgs> Faulted = default!;

        /// <summary>
        /// Время запуска сборки отчета
        /// </summary>
        public DateTime DateStart { get; }

        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        public Guid SessionId { get; }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Получить состояние задачи
        /// </summary>
        /// <returns></returns>
        public TechProcessDto GetState()
        {
            var result = new TechProcessDto
            {
                Id = SessionId,
                StateDescription = _TaskState.GetDisplayName(),
                State = _TaskState,
            };
            // The list is copied under the lock, so callers get a snapshot that later log lines do
            // not change.
            lock (_TaskLogEntries)
                result.LogEntries = _TaskLogEntries.ToList();
            return result;
        }

        /// <summary>
        /// Запустить процесс сборки отчета
        /// </summary>
        public void Start()
        {
            // Only a running build blocks a new Start; from NotStarted, Complete, Faulted or
            // Cancelled the log is cleared and a fresh build begins.
            if (_TaskState == TechProcessState.InProgress)
                return;

            lock (_TaskLogEntries)
                _TaskLogEntries.Clear();
            // Resetting the flag lets a restarted session report its own outcome rather than being
            // silenced by an earlier Stop.
            _Stopped = false;
            _TaskState = TechProcessState.InProgress;

            var repository = _ReportBuilderSessionRepository.GetSessionRepository(SessionId);

            // The directory is read here on the caller's thread, before the background task
            // starts, and becomes the child process's working directory.
            var workingDirectory = Directory.GetCurrentDirectory();
            
            Task.Run(async () =>
            {
                // Context, presentation model and settings are written to the repository first.
                // The child process receives only the repository path, and the access token in its
                // environment, where other users cannot read it.
                await repository.AddReportBuilderContext(_ReportBuilderSessionInputData.ReportBuilderContext);
                await repository.AddPresentationModel(_ReportBuilderSessionInputData.PresentationModel);
                await repository.AddReportBuilderConfiguration(_ReportBuilderSessionInputData.Configuration);

                string[] commandLineItems =
                {
                    "--serverIdentifier", $"{_ReportBuilderSessionInputData.ServerIdentifier}",
                    "--repositoryPath", $"{repository.RepositoryPath}"
                };
                
                try
                {
                    // The executable name is the report builder assembly's name, with ".exe" added
                    // only on Windows.
                    var fileName = typeof(ReportBuilder).Assembly.GetName().Name;

                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                        fileName += ".exe";

                    _Process = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            WorkingDirectory = workingDirectory,
                            FileName = fileName,
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true
                        }
                    };

                    foreach (var commandLineItem in commandLineItems)
                        _Process.StartInfo.ArgumentList.Add(commandLineItem);
                    _Process.StartInfo.Environment["WELLETEC_ACCESS_TOKEN"] = _ReportBuilderSessionInputData.AccessToken;

                    // Each non-blank output line must be one JSON LogEntryDto; lines that fail to
                    // parse, or parse to null, are dropped without stopping the build.
                    _Process.OutputDataReceived += (sender, e) =>
                    {
                        if (String.IsNullOrWhiteSpace(e.Data))
                            return;
                       
                        try
                        {
                            var item = JsonSerializer.Deserialize<LogEntryDto>(e.Data);
                            if (item is not null)
                                lock (_TaskLogEntries)
                                    _TaskLogEntries.Add(item);
                        }
                        catch { }
                    };

                    _Process.Start();
                    _Process.BeginOutputReadLine();
                    // Standard error is read to the end alongside the asynchronous output reading
                    // instead of after exit, so a child that writes much error text is not left
                    // waiting on a full pipe.
                    var errorTask = _Process.StandardError.ReadToEndAsync();

                    // Ждать конца работы процесса
                    await _Process.WaitForExitAsync();

                    TechProcessState state;
                    var result = await errorTask;
                    // A negative exit code gives Cancelled when standard error is blank and
                    // Faulted otherwise. A zero or positive code gives Faulted if any logged entry
                    // is Error or Fatal, else Complete. For example, exit code 0 with one Error
                    // entry ends as Faulted.
                    if (_Process.ExitCode < 0)
                    {
                        state = string.IsNullOrWhiteSpace(result) ? TechProcessState.Cancelled : TechProcessState.Faulted;
                    }
                    else
                    {
                        bool hasErrors;
                        lock (_TaskLogEntries)
                            hasErrors = _TaskLogEntries.Any(item => item.Level is LogEntryLevel.Fatal or LogEntryLevel.Error);
                        if (hasErrors)
                            state = TechProcessState.Faulted;
                        else
                            state = TechProcessState.Complete;
                    }
                    
                    // The error text travels with the state so the continuation can record it in
                    // the log.
                    return (result, state);
                }
                catch
                {
                    // Any exception while launching or waiting, such as a missing executable,
                    // becomes the generic failure message with Faulted.
                    return (Resources.FailedToBuildReport, TechProcessState.Faulted);
                }
            }).ContinueWith((task) =>
            {
                // The repository writes run outside the try block, so an exception there faults
                // the task; it is mapped to the same message and Faulted.
                var (result, state) = task.IsFaulted ? (Resources.FailedToBuildReport, TechProcessState.Faulted) : task.Result;

                // A session stopped through Stop has already reported Faulted and cleared its log.
                if (_Stopped)
                {
                    // Returning here skips the error entry and the events, so a stopped session
                    // raises Faulted only once, from Stop.
                    _TaskState = TechProcessState.Cancelled;
                    return;
                }

                // Non-empty error text becomes a single Error entry. Because hasErrors was
                // computed before this entry is added, error text alone does not turn a Complete
                // state into Faulted.
                if (!String.IsNullOrEmpty(result))
                {
                    lock (_TaskLogEntries)
                        _TaskLogEntries.Add(new LogEntryDto
                        {
                            Level = LogEntryLevel.Error,
                            Message = result,
                            Description = String.Empty,
                            Time = DateTime.Now
                        });
                }

                // The state is set before the events fire, so a handler that calls GetState
                // already sees the final state.
                _TaskState = state;
                switch (state)
                {
                    case TechProcessState.Complete:
                        Complete?.Invoke(this, EventArgs.Empty);
                        break;
                    // Cancelled raises Faulted too, so subscribers cannot tell the two apart from
                    // the event alone.
                    case TechProcessState.Cancelled:
                    case TechProcessState.Faulted:
                        Faulted?.Invoke(this, EventArgs.Empty);
                        break;
                }
            });
        }

        /// <summary>
        /// Остановить процесс сборки отчета
        /// </summary>
        public void Stop()
        {
            // Until the background task has created the process, Stop returns without doing
            // anything.
            if (_Process is null)
                return;

            // The flag is set before Kill so the continuation, which runs once the killed process
            // exits, sees it and records only Cancelled.
            _Stopped = true;
            _Process.Kill();
            lock (_TaskLogEntries)
                _TaskLogEntries.Clear();
            _ReportBuilderSessionRepository.DeleteSessionData(SessionId, default);
            Faulted?.Invoke(this, EventArgs.Empty);

            // Dispose(bool) has an empty body here, so this call only suppresses finalization.
            Dispose();
        }
        
        #region Implementation of ITechProcess

        /// <summary>
        /// The explicit interface members forward to the public ones; ITechProcess.Id is the
        /// SessionId.
        /// </summary>
        DateTime ITechProcess.DateStart => DateStart;
        Guid ITechProcess.Id => SessionId;

        TechProcessDto ITechProcess.GetState() => GetState();

        void ITechProcess.Start() => Start();

        void ITechProcess.Stop() => Stop();
        #endregion
        
        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        /// <param name="disposing"> Признак ручного уничтожения рабочей сессии </param>
        protected virtual void Dispose(bool disposing) { }
    }
}
