namespace Peltafen.Compliance.RiskMatrix
{
    /// <summary>
    /// How a concept function's result is mapped to a risk grade (IGR).
    /// </summary>
    public enum IgrMapMode
    {
        FunctionIgrMap
    }
}
