namespace Peltafen.Compliance.RiskMatrix.Parametrization
{
    /// <summary>
    /// The value ranges of a concept.
    /// </summary>
    public class RangeConceptItemCollection
    {
    }
}
