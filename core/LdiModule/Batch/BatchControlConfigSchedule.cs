using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// When a batch control runs; stored with its configuration.
    /// </summary>
    [Owned]
    public class BatchControlConfigSchedule
    {
        /// <summary>
        /// The cron expression of the runs; none when the control is not scheduled.
        /// </summary>
        public string Cron { get; set; }
    }
}
