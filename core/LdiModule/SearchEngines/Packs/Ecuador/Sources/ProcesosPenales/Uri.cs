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
    }
}
