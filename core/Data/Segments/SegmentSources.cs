namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// Where the value of a rule parameter comes from.
    /// </summary>
    public enum SegmentSources
    {
        Database,
        Constant
    }
}
