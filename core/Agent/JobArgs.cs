namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Arguments of a job launched for one configuration of a tenant.
    /// </summary>
    public class JobArgs
    {
        public int TenantId { get; set; }
        public long UserId { get; set; }
        public long Id { get; set; }
        /// <summary>
        /// Page size of the records the job reads.
        /// </summary>
        public int RecordTop { get; set; } = 500;
    }
}
