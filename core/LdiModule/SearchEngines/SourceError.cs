namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// Messages of the errors a source search reports.
    /// </summary>
    public static class SourceError
    {
        public static class Common
        {
            public const string InvalidOrEmptyFingerPrint = "The fingerprint is empty or invalid.";
            public const string EmptyIdentification = "The identification is empty.";
            public const string ResponseNotSuccess = "The source did not answer successfully.";
        }
    }
}
