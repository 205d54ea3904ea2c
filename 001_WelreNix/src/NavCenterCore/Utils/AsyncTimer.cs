/*
 * Runs an async callback on a background loop: first after dueTime ms, then again period ms after
 * each run finishes, so runs never overlap. The loop keeps going until Cancel is called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NavCenterCore.Utils
{
    public class AsyncTimer
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public AsyncTimer(Func<Task> callback, int dueTime, int period)
        {
            var token = _cancellation.Token;
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(dueTime, token);
                    while (!token.IsCancellationRequested)
                    {
                        // Failures other than cancellation are reported to App Center and the loop
                        // continues; an OperationCanceledException from the callback or a delay
                        // ends the loop quietly, and Cancel does not interrupt a callback already
                        // running.
                        try
                        {
                            await callback();
                        }
                        catch (Exception ex) when (!(ex is OperationCanceledException))
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        }
                        await Task.Delay(period, token);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
        }

        public void Cancel()
        {
            _cancellation.Cancel();
        }
    }
}
