using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A legal background service requested with an evaluation.
    /// </summary>
    [Owned]
    public class EvaluationRequestedService
    {
        public LegalBackgroundDataKind RequestedServicesKind { get; set; }
    }
}
