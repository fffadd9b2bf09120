namespace Peltafen.Compliance
{
    /// <summary>
    /// Localization keys of the messages shown to callers.
    /// </summary>
    public static class Messages
    {
        public const string DepletedEvaluationsPerDay = "DepletedEvaluationsPerDay";
        public const string DepletedEvaluationsPerMonth = "DepletedEvaluationsPerMonth";
    }
}
