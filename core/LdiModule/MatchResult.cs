namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Result of the system's matching for an evaluation.
    /// </summary>
    public enum MatchResult
    {
        None = 0,
        Matched = 1,
        Undefined = 2
    }
}
