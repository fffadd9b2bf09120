namespace Peltafen.Compliance.RiskMatrix.Functions
{
    /// <summary>
    /// The IGR map options of a concept.
    /// </summary>
    public class FunctionConceptIgrMapOptionCollection
    {
    }
}
