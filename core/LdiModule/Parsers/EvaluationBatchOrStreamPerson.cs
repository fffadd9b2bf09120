namespace Peltafen.Compliance.LdiModule.Parsers
{
    /// <summary>
    /// A person read from a batch file or stream.
    /// </summary>
    public class EvaluationBatchOrStreamPerson
    {
        /// <summary>
        /// Type code of a natural (physical) person.
        /// </summary>
        public const string TypeCdePhysicalPerson = "F";
    }
}
