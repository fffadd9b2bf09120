/*
 * Holds the judicial processes found for a person, along with the raw text and the status code of
 * the reply.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    /// <summary>
    /// Judicial processes of a person.
    /// </summary>
    public class EcuadorProcesosJudicialesPackSearchResult : SourcesSearchResult
    {
        public string StringOut { get; set; }

        /// <summary>
        /// The list starts empty, so a reply with no processes gives an empty list instead of null.
        /// </summary>
        public List<JudicialProcess> JudicialProcesses { get; set; } = new List<JudicialProcess>();

        public int StatusCode { get; set; }
    }
}
