namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The run (Id) of a batch control (ControlId) to export.
    /// </summary>
    public class BatchControlExportLaunchInput
    {
        public long Id { get; set; }
        public long ControlId { get; set; }
    }
}
