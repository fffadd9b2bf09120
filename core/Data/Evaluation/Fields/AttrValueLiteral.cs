namespace Peltafen.Compliance.Data.Evaluation.Fields
{
    /// <summary>
    /// A constant value given to an evaluator as a field.
    /// </summary>
    public class AttrValueLiteral
    {
        public AttrValueLiteral(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
