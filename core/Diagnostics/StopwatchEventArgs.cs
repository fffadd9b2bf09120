using System;

namespace Peltafen.Compliance.Diagnostics
{
    /// <summary>
    /// A timed phase: its name (when given) and the time it took.
    /// </summary>
    public class StopwatchEventArgs : EventArgs
    {
        public StopwatchEventArgs(TimeSpan elapsed)
        {
            Elapsed = elapsed;
        }

        public StopwatchEventArgs(string name, System.Diagnostics.Stopwatch stopwatch)
            : this(stopwatch.Elapsed)
        {
            Name = name;
            Stopwatch = stopwatch;
        }

        public string Name { get; }

        public TimeSpan Elapsed { get; }

        public System.Diagnostics.Stopwatch Stopwatch { get; }
    }
}
