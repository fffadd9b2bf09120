namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Result of an evaluation. The values between Passed and Undefined are the approval results
    /// that a batch list can filter by.
    /// </summary>
    public enum EvaluationResultType
    {
        Passed = 0,
        NoMatch = 1,
        Match = 2,
        Auto = 3,
        Yes = 4,
        No = 5,
        Undefined = 6
    }
}
