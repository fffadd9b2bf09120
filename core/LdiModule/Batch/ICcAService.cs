namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The client service that keeps labels and traceability subjects of evaluated clients.
    /// </summary>
    public interface ICcAService
    {
        string BytesToString(byte[] content);

        void InsertUpdateLabels(int tenantId, string clientName, string[] labels);

        void RegisterTraceabilitySubject(long objectId, int tenantId, string clientName, long? clientId);
    }
}
