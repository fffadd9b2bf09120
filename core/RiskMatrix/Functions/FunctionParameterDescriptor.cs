namespace Peltafen.Compliance.RiskMatrix.Functions
{
    /// <summary>
    /// A parameter a concept function takes.
    /// </summary>
    public class FunctionParameterDescriptor
    {
    }
}
