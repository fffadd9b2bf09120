/*
 * Gives each instance its own stopwatch logger, created together with it.
 */
using Peltafen.Compliance.Diagnostics;

namespace Peltafen.Compliance.Dependency
{
    public class EcuadorSearchServiceResponsibilities
    {
        public StopwatchLoggerService StopwatchLoggerService { get; } = new StopwatchLoggerService();
    }
}
