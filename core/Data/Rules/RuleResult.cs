using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Rules
{
    /// <summary>
    /// Whether a rule passed for a person, with the rows that show it.
    /// </summary>
    public class RuleResult
    {
        public RuleResult(Rule rule)
        {
            Rule = rule;
        }

        public Rule Rule { get; }

        public bool Passed { get; set; }

        public IEnumerable<IDataModel> Hits { get; set; }
    }
}
