namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    /// <summary>
    /// Criminal-record certificate of a person.
    /// </summary>
    public class EcuadorAntecedentesPenalesPackSearchResult : SourcesSearchResult
    {
        /// <summary>
        /// The text the source answered.
        /// </summary>
        public string StringOut { get; set; }

        public string Crime { get; set; }

        public int StatusCode { get; set; }
    }
}
