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
    }
}
