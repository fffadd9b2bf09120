namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Financial groups of government data a certificate request can ask for.
    /// </summary>
    public enum GovernmentDataTypeFinancial
    {
    }
}
