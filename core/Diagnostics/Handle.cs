namespace Peltafen.Compliance.Diagnostics
{
    /// <summary>
    /// Process-wide hooks raised around each outside search operation.
    /// </summary>
    public static class Handle
    {
        public static StopwatchEventHandler ElasticOperationStarted;

        public static StopwatchEventHandler ElasticOperationFinished;
    }
}
