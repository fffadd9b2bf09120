namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.Sources.ProcesosJudiciales
{
    /// <summary>
    /// Address of a judicial-processes lookup, for the given terms.
    /// </summary>
    public class Uri
    {
        public Uri(EcuadorProcesosJudicialesPackSearchTerms terms)
        {
            Terms = terms;
        }

        public EcuadorProcesosJudicialesPackSearchTerms Terms { get; }

        /// <summary>
        /// The lookup's path and query on the pack gateway.
        /// </summary>
        public string PathAndQuery => "buscarService/buscar/ProcesosJudicialesPack?identification=" + System.Uri.EscapeDataString(Terms.Identification ?? "")
            + "&fingerprint=" + System.Uri.EscapeDataString(Terms.Fingerprint ?? "");
    }
}
