namespace Peltafen.Compliance.RiskMatrix
{
    /// <summary>
    /// The risk grade (IGR) a concept function computed.
    /// </summary>
    public class ComputationResult
    {
    }
}
