namespace Peltafen.Compliance.RiskMatrix.Functions
{
    /// <summary>
    /// An IGR map option a concept function offers.
    /// </summary>
    public class FunctionIgrMapOptionDescriptor
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
