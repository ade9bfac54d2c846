/*
 * Measures the time between construction and disposal, then stops the stopwatch and passes the
 * elapsed time to the supplied callback.
 */
using System;
using System.Diagnostics;

namespace Selnotor.Shared.Core.Utils
{
    public sealed class DisposableStopwatch : IDisposable
    {
        private readonly Stopwatch stopwatch;
        private readonly Action<TimeSpan> elapsedTimespan;

        public DisposableStopwatch(Action<TimeSpan> elapsedTimespan)
        {
            this.elapsedTimespan = elapsedTimespan;
            stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            stopwatch.Stop();
            // Each further Dispose call invokes the callback again with the same elapsed time,
            // since the stopwatch is already stopped.
            elapsedTimespan.Invoke(stopwatch.Elapsed);
        }
    }
}
