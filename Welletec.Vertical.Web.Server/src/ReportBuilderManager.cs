/*
 * Runs as a hosted background service that keeps in-memory report-building sessions keyed by Guid
 * and cleans them up daily. Callers start, stop and query sessions, and every access to the
 * session map goes through one lock. At service start the repository's data is wiped; after that,
 * each tick of the daily timer removes sessions started more than a day ago and then asks the
 * repository to delete outdated data.
 */
using Welletec.Common.Web.Timers;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Web.Server;

internal class ReportBuilderManager : BackgroundService
{
    private readonly DailyPeriodicTimer _Timer;
    private readonly ILogger<ReportBuilderManager> _Logger;

    private readonly TechReportBuilderSessionRepository _ReportBuilderSessionRepository;
    /// <summary>
    /// Guarded by _SessionsLock, because callers and the cleanup loop can touch it concurrently.
    /// </summary>
    private readonly Dictionary<Guid, ReportBuilderSession> _Sessions;
    private readonly object _SessionsLock = new object();

    public ReportBuilderManager(DailyPeriodicTimer timer, ILogger<ReportBuilderManager> logger)
    {
        _Timer = timer;
        _Logger = logger;

        _ReportBuilderSessionRepository = new TechReportBuilderSessionRepository();
        _Sessions = new Dictionary<Guid, ReportBuilderSession>();
    }

    public ReportBuilderSession StartSession(Guid sessionId, ReportBuilderSessionInputData inputData)
    {
        var session = new ReportBuilderSession(sessionId, inputData, _ReportBuilderSessionRepository);
        // Add throws on a duplicate id before Start runs, so the existing session is kept and the
        // new one is never started.
        lock (_SessionsLock)
            _Sessions.Add(sessionId, session);

        // Start runs outside the lock, so other callers are not blocked while the session starts.
        session.Start();

        return session;
    }

    public void StopSession(Guid sessionId)
    {
        lock (_SessionsLock)
        {
            _Sessions.TryGetValue(sessionId, out var session);

            // An unknown id is a no-op.
            if (session == null)
                return;

            session.Stop();
            _Sessions.Remove(sessionId);
        }
    }

    public TechProcessDto? GetSessionState(Guid sessionId)
    {
        lock (_SessionsLock)
        if (_Sessions.TryGetValue(sessionId, out var session))
        {
            return session.GetState();
        }

        return null;
    }

    public ReportBuilderSession? GetSession(Guid sessionId)
    {
        lock (_SessionsLock)
        if (_Sessions.TryGetValue(sessionId, out var session))
        {
            return session;
        }

        return null;
    }

    public async Task DeleteOutdatedSessions(CancellationToken cancellationToken)
    {
        await Task.Run(async () =>
        {
            _Logger.LogInformation("Запущена процедура удаления неактивных сессий и временных файлов формирования отчетов.");

            try
            {
                // C# locks are re-entrant, so the nested lock in StopSession succeeds on this
                // thread.
                lock (_SessionsLock)
                {
                    var removeSessionIds = _Sessions.Where((item) =>
                    {
                        // The 24-hour cutoff is measured from DateStart. For example, a session
                        // started 25 hours ago is removed, while one started 23 hours ago is kept.
                        return item.Value.DateStart < DateTime.Now.AddDays(-1);
                    }).Select(item =>
                    {
                        return item.Key;
                    }).ToList();

                    foreach (var removeSessionId in removeSessionIds)
                    {
                        StopSession(removeSessionId);
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Не удалось удалить неактивные сессии формирования отчетов.");
            }

            // This is a separate try, so file cleanup still runs when session removal fails.
            try
            {
                await _ReportBuilderSessionRepository.DeleteOutdatedData(cancellationToken);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Не удалось удалить временные файлы формирования отчетов.");
            }
        });
    }

    #region Overrides of BackgroundService

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await _ReportBuilderSessionRepository.DeleteAllData(stoppingToken);

        // The loop ends when cancellation is requested or when the timer reports no further ticks.
        while (!stoppingToken.IsCancellationRequested && await _Timer.WaitForNextTickAsync(stoppingToken))
        {
            await DeleteOutdatedSessions(stoppingToken);
        }
    }

    #endregion Overrides of BackgroundService
}
