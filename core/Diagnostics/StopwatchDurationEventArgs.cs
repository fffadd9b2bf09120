using System;

namespace Peltafen.Compliance.Diagnostics
{
    /// <summary>
    /// Raised when a project Stopwatch stops: the time it ran and whether an exception was in
    /// flight at that moment.
    /// </summary>
    public class StopwatchDurationEventArgs : EventArgs
    {
        public StopwatchDurationEventArgs(TimeSpan duration, bool hasException)
        {
            Duration = duration;
            HasException = hasException;
        }

        public TimeSpan Duration { get; }

        public bool HasException { get; }
    }
}
