/*
 * Holds the identification and fingerprint of a criminal-record search.
 */
namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    public class EcuadorAntecedentesPenalesPackSearchTerms
    {
        public string Fingerprint { get; set; }

        public string Identification { get; set; }
    }
}
