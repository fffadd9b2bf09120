namespace Peltafen.Compliance.RiskMatrix.Functions
{
    /// <summary>
    /// The parameter values a concept function is called with.
    /// </summary>
    public class FunctionParameterCollection
    {
    }
}
