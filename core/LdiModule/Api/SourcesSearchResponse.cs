/*
 * Search response carrying the list of hits found.
 */
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Api
{
    public class SourcesSearchResponse
    {
        public List<Hit> Results { get; set; }
    }
}
