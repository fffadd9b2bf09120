namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// One row of the GAFI (FATF) country list.
    /// </summary>
    public class GafiSearchResult
    {
    }
}
