/*
 * Holds the hits of a source search together with a separate total count.
 */
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Search
{
    public class SearchSourcesOutput
    {
        public long TotalCount { get; set; }

        public List<Hit> Hits { get; set; }
    }
}
