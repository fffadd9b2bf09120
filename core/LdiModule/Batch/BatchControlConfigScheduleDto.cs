/*
 * Schedule of a batch control given as a cron expression string.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigScheduleDto
    {
        public string Cron { get; set; }
    }
}
