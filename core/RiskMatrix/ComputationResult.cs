namespace Peltafen.Compliance.RiskMatrix
{
    /// <summary>
    /// The risk grade (IGR) a concept function computed.
    /// </summary>
    public class ComputationResult
    {
        /// <summary>
        /// The value the grade was mapped from; null when the person has none.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The grade the concept's map gives the value; null when the map has none.
        /// </summary>
        public int? Igr { get; set; }
    }
}
