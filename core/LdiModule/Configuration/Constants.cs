namespace Peltafen.Compliance.LdiModule.Configuration
{
    public static class Constants
    {
        /// <summary>
        /// Codes of the usage records of the LDI API.
        /// </summary>
        public static class Usage
        {
            public const string SourcesSearch = "SourcesSearch";
            public const string Evaluate = "Evaluate";
            public const string Sources = "Sources";
            public const string FechaNovedad = "FechaNovedad";
            public const string EvaluationReport = "EvaluationReport";
        }
    }
}
