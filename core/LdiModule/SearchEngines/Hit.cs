using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// One document found in the sources: its source and the document itself ("doc").
    /// </summary>
    public class Hit
    {
        public string SourceId { get; set; }

        public HostSourceDto Source { get; set; }

        public JObject Doc { get; set; }

        /// <summary>
        /// The JSON of the hit as it stands now.
        /// </summary>
        public string AsRaw()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
