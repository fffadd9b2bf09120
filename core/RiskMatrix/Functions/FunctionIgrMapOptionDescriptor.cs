namespace Peltafen.Compliance.RiskMatrix.Functions
{
    /// <summary>
    /// An IGR map option a concept function offers.
    /// </summary>
    public class FunctionIgrMapOptionDescriptor
    {
    }
}
