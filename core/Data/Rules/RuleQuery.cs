/*
 * Holds a rule query's parameter texts, starting with an empty list.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Rules
{
    public class RuleQuery
    {
        public List<string> Parameters { get; set; } = new List<string>();
    }
}
