namespace Common.Utils;

public static class CouponUtil
{
    /// <summary>
    /// Reports the remaining time at once and then each second, down to zero. Cancelling ends
    /// the countdown quietly.
    /// </summary>
    public static async Task CountdownAsync(TimeSpan total, IProgress<TimeSpan> progress, CancellationToken ct)
    {
        var end = DateTime.UtcNow + total;
        try
        {
            while (!ct.IsCancellationRequested)
            {
                var remaining = end - DateTime.UtcNow;
                if (remaining <= TimeSpan.Zero)
                {
                    progress?.Report(TimeSpan.Zero);
                    return;
                }

                // Whole seconds, so 9:59.6 shows as 10:00 and the last report before zero is 0:01.
                progress?.Report(TimeSpan.FromSeconds(Math.Ceiling(remaining.TotalSeconds)));
                await Task.Delay(TimeSpan.FromSeconds(1), ct);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
