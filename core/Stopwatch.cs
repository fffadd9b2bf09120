using System;
using Peltafen.Compliance.Diagnostics;

namespace Peltafen.Compliance
{
    /// <summary>
    /// A System.Diagnostics.Stopwatch that raises StoppedWatch with its elapsed time each time it
    /// is stopped.
    /// </summary>
    public class Stopwatch : System.Diagnostics.Stopwatch
    {
        public event EventHandler<StopwatchDurationEventArgs> StoppedWatch;

        public static new Stopwatch StartNew()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        public new void Stop()
        {
            base.Stop();
            StoppedWatch?.Invoke(this, new StopwatchDurationEventArgs(Elapsed, false));
        }
    }
}
