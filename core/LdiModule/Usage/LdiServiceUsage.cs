namespace Peltafen.Compliance.LdiModule.Usage
{
    /// <summary>
    /// Space used by the Source and SourceImport tables.
    /// </summary>
    public class LdiServiceUsage
    {
        public int Sources { get; set; }

        public int SourceImports { get; set; }
    }
}
