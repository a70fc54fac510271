/*
 * Runs asynchronous actions with no more than a fixed number in flight and lets callers wait for
 * all of them. Each run takes a semaphore slot before it is scheduled. A continuation on the task
 * removes it from the shared dictionary, returns the slot and then rethrows the action's fault.
 * The wait methods keep taking snapshots of the dictionary until it is empty, so tasks scheduled
 * during a wait are awaited too.
 */
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;

namespace Welletec.Vertical.Core;

public sealed class BoundedTaskRunner : IDisposable
{
    /// <summary>
    /// Each run is keyed by a fresh Guid. The dictionary holds the continuation tasks rather than
    /// the raw actions, so awaiting them brings up an action's exception.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Task> _Tasks = [];
    private readonly SemaphoreSlim _Semaphore;
    private bool _IsDisposed;

    public BoundedTaskRunner(int maxTasksCount)
    {
        // All slots start free: with a limit of 2, a third run blocks until one of the first two
        // finishes.
        _Semaphore = new SemaphoreSlim(maxTasksCount, maxTasksCount);
    }

    /// <summary>
    /// Returns as soon as the action is scheduled, not when it completes. The token can cancel the
    /// slot wait or a Task.Run that has not started yet.
    /// </summary>
    public async Task RunTaskAsync(Func<Task> action, CancellationToken cancellationToken = default)
    {
        ObjectDisposedException.ThrowIf(_IsDisposed, this);
        ArgumentNullException.ThrowIfNull(action);

        await _Semaphore.WaitAsync(cancellationToken);
        ScheduleTask(action, cancellationToken);
    }

    public void RunTask(Func<Task> action)
    {
        ObjectDisposedException.ThrowIf(_IsDisposed, this);
        ArgumentNullException.ThrowIfNull(action);

        _Semaphore.Wait(CancellationToken.None);
        ScheduleTask(action, CancellationToken.None);
    }

    public async Task WaitAllAsync()
    {
        ObjectDisposedException.ThrowIf(_IsDisposed, this);

        // Loops because tasks added during the await are missing from the snapshot. A faulted task
        // ends the wait with its exception.
        while (true)
        {
            var tasks = _Tasks.Values.ToArray();
            if (tasks.Length == 0)
                break;

            await Task.WhenAll(tasks);
        }
    }

    public void WaitAll()
    {
        ObjectDisposedException.ThrowIf(_IsDisposed, this);

        while (true)
        {
            var tasks = _Tasks.Values.ToArray();
            if (tasks.Length == 0)
                break;

            Task.WhenAll(tasks).GetAwaiter().GetResult();
        }
    }

    public void Dispose()
    {
        if (_IsDisposed)
            return;

        _IsDisposed = true;
        _Semaphore.Dispose();
    }

    private void ScheduleTask(Func<Task> action, CancellationToken cancellationToken)
    {
        Guid id = Guid.NewGuid();
        Task task = Task.Run(action, cancellationToken)
            .ContinueWith(task =>
            {
                _Tasks.TryRemove(id, out _);
                // The slot is released before the rethrow, so a failed action still frees it.
                _Semaphore.Release();

                if (!task.IsFaulted)
                    return;

                if (task.Exception?.InnerException is not null)
                    ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
                else if (task.Exception is not null)
                    ExceptionDispatchInfo.Capture(task.Exception).Throw();
            },
            CancellationToken.None,
            TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default);

        // Stored after scheduling: a task that finished at once has already run its removal, so it
        // is taken out here, or the wait loops would wait on it for good.
        _Tasks[id] = task;
        if (task.IsCompletedSuccessfully)
            _Tasks.TryRemove(id, out _);
    }
}
