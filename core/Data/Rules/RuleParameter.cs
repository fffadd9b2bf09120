/*
 * A predicate parameter: id, expression, a single value or several, an operator text and its
 * segment source.
 */
using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.Data.Rules
{
    public class RuleParameter
    {
        public string Id { get; set; }

        public string Expression { get; set; }

        public string Value { get; set; }

        public string[] Values { get; set; }

        public string Operator { get; set; }

        public SegmentSources Source { get; set; }
    }
}
