// Stand-in for the maker's outside library Welletec.Common.Web (namespace Welletec.Common.Web.Timers):
// a timer for daily background work.

namespace Welletec.Common.Web.Timers;

/// <summary>
/// A timer that ticks once a day at a local time of day (midnight unless given).
/// </summary>
public class DailyPeriodicTimer
{
    private readonly TimeSpan _TimeOfDay;

    public DailyPeriodicTimer() : this(TimeSpan.Zero)
    {
    }

    public DailyPeriodicTimer(TimeSpan timeOfDay)
    {
        _TimeOfDay = timeOfDay;
    }

    /// <summary>
    /// Waits until the next time of day comes and returns true; a cancelled token throws
    /// <see cref="OperationCanceledException"/>.
    /// </summary>
    public async ValueTask<bool> WaitForNextTickAsync(CancellationToken cancellationToken = default)
    {
        var now = DateTime.Now;
        var next = now.Date + _TimeOfDay;
        if (next <= now)
            next = next.AddDays(1);
        await Task.Delay(next - now, cancellationToken);
        return true;
    }
}
