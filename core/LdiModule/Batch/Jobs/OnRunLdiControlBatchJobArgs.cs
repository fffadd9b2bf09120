namespace Peltafen.Compliance.LdiModule.Batch.Jobs
{
    public class OnRunLdiControlBatchJobArgs
    {
        public LdiControlBatchCommand Command { get; set; }
        public long BatchControlId { get; set; }
        public int TenantId { get; set; }
        /// <summary>
        /// The user who launched the run.
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// The token the status of the run is followed by.
        /// </summary>
        public string TaskUid { get; set; }
    }
}
