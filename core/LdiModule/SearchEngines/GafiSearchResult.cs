namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// One row of the GAFI (FATF) country list.
    /// </summary>
    public class GafiSearchResult
    {
        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        /// <summary>
        /// The GAFI list the country is on (e.g. call for action, increased monitoring).
        /// </summary>
        public string ListName { get; set; }
    }
}
