/*
 * One predicate of a rule with its own source; its parameter and group lists start empty rather
 * than null.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Rules
{
    public class RulePredicate
    {
        public string Id { get; set; }

        public string Expression { get; set; }

        public RuleSource Source { get; set; }

        public List<RuleParameter> Parameters { get; set; } = new List<RuleParameter>();

        public List<RuleGroup> Groups { get; set; } = new List<RuleGroup>();
    }
}
