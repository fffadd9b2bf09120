namespace Peltafen.Compliance
{
    /// <summary>
    /// Names of the edition features that limit a tenant's use of the services.
    /// </summary>
    public static class EditionFeatures
    {
        public const string DailyEvaluations = "App.Edition.DailyEvaluations";
        public const string MonhtlyEvaluations = "App.Edition.MonthlyEvaluations";
    }
}
