namespace Peltafen.Compliance.Diagnostics
{
    /// <summary>
    /// Reports the phases of a search timed on one stopwatch: each end raises its event with the
    /// time since the previous end and restarts the watch.
    /// </summary>
    public class StopwatchLoggerService
    {
        public event StopwatchEventHandler PreparationDuration;

        public event StopwatchEventHandler GatewayDuration;

        public event StopwatchEventHandler ProcessDuration;

        public void PreparationEnd(System.Diagnostics.Stopwatch stopwatch)
        {
            PreparationDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
            stopwatch.Restart();
        }

        public void GatewayEnd(System.Diagnostics.Stopwatch stopwatch)
        {
            GatewayDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
            stopwatch.Restart();
        }

        public void ProcessEnd(System.Diagnostics.Stopwatch stopwatch)
        {
            ProcessDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
            stopwatch.Restart();
        }
    }
}
