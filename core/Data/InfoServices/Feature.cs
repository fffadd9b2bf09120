namespace Peltafen.Compliance.Data.InfoServices
{
    /// <summary>
    /// Names of the features that open the segmented info services.
    /// </summary>
    public static class Feature
    {
        public static class Compliance
        {
            public const string Ldi = ComplianceFeatures.Ldi;
        }
    }
}
