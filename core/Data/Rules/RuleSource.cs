namespace Peltafen.Compliance.Data.Rules
{
    /// <summary>
    /// The data a rule or predicate reads: a data set kind and its query.
    /// </summary>
    public class RuleSource
    {
        public string Kind { get; set; }

        public RuleQuery Query { get; set; }
    }
}
