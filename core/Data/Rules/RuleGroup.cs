using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Rules
{
    public class RuleGroup
    {
        public string Id { get; set; }

        public List<string> Criteria { get; set; } = new List<string>();

        public List<RuleParameter> Parameters { get; set; } = new List<RuleParameter>();

        /// <summary>
        /// Ids of the rules of the group.
        /// </summary>
        public List<string> Rules { get; set; } = new List<string>();
    }
}
