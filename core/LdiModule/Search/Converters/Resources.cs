namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    /// <summary>
    /// Messages of the pack searches.
    /// </summary>
    public static class Resources
    {
        public const string Successful = "Successful";

        public const string PackSearchResourceConverterNotFound = "No converter was given for the search result.";
    }
}
