namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Risk indexes of government data a certificate request can ask for.
    /// </summary>
    public enum GovernmentDataTypeRiskiness
    {
        Pep
    }
}
