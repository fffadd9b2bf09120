/*
 * A rule with an Id, a source, an optional history flag and its predicates, which start as an
 * empty list.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Rules
{
    public class Rule
    {
        public string Id { get; set; }

        public bool? WithHistory { get; set; }

        public RuleSource Source { get; set; }

        public List<RulePredicate> Predicates { get; set; } = new List<RulePredicate>();
    }
}
