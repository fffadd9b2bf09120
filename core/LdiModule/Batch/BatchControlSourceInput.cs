namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// A source kind chosen for a batch control.
    /// </summary>
    public class BatchControlSourceInput
    {
        public int HostSourceKindID { get; set; }
        public HostSourceKind HostSourceKind { get; set; }
    }
}
