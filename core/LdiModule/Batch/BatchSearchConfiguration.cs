namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The search settings a batch control run used, stored as JSON with the run.
    /// </summary>
    public class BatchSearchConfiguration
    {
    }
}
