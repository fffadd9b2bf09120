using System.Collections.Generic;
using Newtonsoft.Json;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// Source mapping of a search configuration, read from JSON such as
    /// {"Operator":"Intersection","Urls":{"sourceName":"source1;source2"}}, keyed by host source name.
    /// </summary>
    public class Configuration
    {
        public MappingOperator Operator { get; set; }

        public IDictionary<string, string> Urls { get; set; } = new Dictionary<string, string>();

        public void FromJson(string json)
        {
            JsonConvert.PopulateObject(json, this);
        }
    }
}
