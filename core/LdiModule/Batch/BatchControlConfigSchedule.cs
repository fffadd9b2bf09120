using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// When a batch control runs; stored with its configuration.
    /// </summary>
    [Owned]
    public class BatchControlConfigSchedule
    {
    }
}
