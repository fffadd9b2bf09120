/*
 * Arguments of a batch report background job: the tenant, control and run record ids.
 */
namespace Peltafen.Compliance.LdiModule.Batch.Jobs
{
    public class BatchReportJobArgs
    {
        public int tenantId { get; set; }
        public long ControlId { get; set; }
        public long BatchControlRecordId { get; set; }
    }
}
