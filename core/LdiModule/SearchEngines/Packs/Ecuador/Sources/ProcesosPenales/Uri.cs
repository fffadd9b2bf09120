namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.Sources.ProcesosPenales
{
    /// <summary>
    /// Address of a criminal-records lookup, for the given terms.
    /// </summary>
    public class Uri
    {
        public Uri(EcuadorAntecedentesPenalesPackSearchTerms terms)
        {
            Terms = terms;
        }

        public EcuadorAntecedentesPenalesPackSearchTerms Terms { get; }

        /// <summary>
        /// The lookup's path and query on the pack gateway.
        /// </summary>
        public string PathAndQuery => "buscarService/buscar/AntecedentesPenalesPack?identification=" + System.Uri.EscapeDataString(Terms.Identification ?? "")
            + "&fingerprint=" + System.Uri.EscapeDataString(Terms.Fingerprint ?? "");
    }
}
