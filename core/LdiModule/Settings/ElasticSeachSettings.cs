namespace Peltafen.Compliance.LdiModule.Settings
{
    /// <summary>
    /// The search settings of a tenant.
    /// </summary>
    public class ElasticSeachSettings
    {
        public NameSearchModes ClassificationMode { get; set; }

        /// <summary>
        /// The host the settings belong to.
        /// </summary>
        public string HostId { get; set; }

        /// <summary>
        /// Timeout of the match-all search, from the execution settings.
        /// </summary>
        public int TimeMatchAll { get; set; }

        /// <summary>
        /// Timeout of showing a result, from the execution settings.
        /// </summary>
        public int TimeShow { get; set; }

        public bool UseAllFields { get; set; }

        public bool UseRegex { get; set; }

        /// <summary>
        /// The related-items (IGJ) endpoint of the search cluster.
        /// </summary>
        public ExternalServiceEndpoint Corporate { get; set; }

        /// <summary>
        /// The gateway of the outside search services.
        /// </summary>
        public ExternalServiceEndpoint Host { get; set; }

        /// <summary>
        /// The main search endpoint of the search cluster.
        /// </summary>
        public ExternalServiceEndpoint Main { get; set; }

        /// <summary>
        /// Null when the settings are complete; otherwise the error body to answer with.
        /// </summary>
        public object GetError()
        {
            foreach (var (name, endpoint) in new[] { (nameof(Main), Main), (nameof(Corporate), Corporate) })
            {
                if (string.IsNullOrWhiteSpace(endpoint?.Host) || string.IsNullOrWhiteSpace(endpoint.Index))
                {
                    var message = $"The search settings are incomplete: the {name} endpoint needs a host and an index.";

                    return new { error = new { Message = message, Details = message, Target = "ElasticSearch" } };
                }
            }

            return null;
        }
    }
}
