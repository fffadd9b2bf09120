using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal partial class SourcesSearchResultConverter<TResult>
    {
        /// <summary>
        /// The source searched; its Name is the one reported on a not-found result.
        /// </summary>
        public HostSourceDto Source { get; set; }

        /// <summary>
        /// What was searched for.
        /// </summary>
        public SourcesSearchTerms Subject { get; set; }

        /// <summary>
        /// Number of records the source reported for the last reply read.
        /// </summary>
        public long RecordCount { get; set; }

        /// <summary>
        /// The hit of the last reply read, or null when it held none.
        /// </summary>
        public Hit Hit { get; set; }

        /// <summary>
        /// Turns the reply's Message object into a hit.
        /// </summary>
        protected virtual Hit ConvertToHit(JObject message)
        {
            return message.ToObject<Hit>();
        }
    }
}
