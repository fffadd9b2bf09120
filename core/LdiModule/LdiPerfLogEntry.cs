/*
 * Holds the timing of one step of an LDI API call and renders it as one space-separated key=value
 * line for the log. The constructor fills every property, and none of them can change afterwards.
 */
using System;
using Abp.Logging;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// One timing line of an LDI API call; written to the log as text.
    /// </summary>
    public class LdiPerfLogEntry
    {
        public LdiPerfLogEntry(int tenantId, string operation, string step, string sessionId, TimeSpan duration, LogSeverity severity, bool hasException)
        {
            TenantId = tenantId;
            Operation = operation;
            Step = step;
            SessionId = sessionId;
            Duration = duration;
            Severity = severity;
            HasException = hasException;
        }

        public int TenantId { get; }

        public string Operation { get; }

        public string Step { get; }

        public string SessionId { get; }

        public TimeSpan Duration { get; }

        public LogSeverity Severity { get; }

        public bool HasException { get; }

        public override string ToString()
        {
            // The duration is cut to whole milliseconds, not rounded, so 1234.9 ms prints as
            // durationMs=1234.
            return $"LdiPerf tenant={TenantId} operation={Operation} step={Step} session={SessionId} durationMs={(long)Duration.TotalMilliseconds} severity={Severity} hasException={HasException}";
        }

        /// <summary>
        /// Lets an entry be passed wherever a string is expected. A null entry gives a null string
        /// instead of throwing.
        /// </summary>
        public static implicit operator string(LdiPerfLogEntry entry) => entry?.ToString();
    }
}
