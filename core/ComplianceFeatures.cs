namespace Peltafen.Compliance
{
    /// <summary>
    /// Names of the feature groups of the compliance modules.
    /// </summary>
    public static class ComplianceFeatures
    {
        public const string Ldi = "App.Ldi";
    }
}
