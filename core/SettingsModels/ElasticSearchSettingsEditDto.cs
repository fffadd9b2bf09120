/*
 * Editable form of the host's search connection settings: host, SSL flag and port, the search and
 * related-items paths, an API key name and value, and two index names.
 */
namespace Peltafen.Compliance.SettingsModels
{
    /// <summary>
    /// The host's Elasticsearch settings (ComplianceSettings.Ldi.ElasticSearch).
    /// </summary>
    public class ElasticSearchSettingsEditDto
    {
        public string Host { get; set; }

        public bool UseSSL { get; set; }

        public int Port { get; set; }

        public string PathSearch { get; set; }

        public string PathRelatedItems { get; set; }

        public string ApiKeyName { get; set; }

        public string ApiKeyValue { get; set; }

        public string Database { get; set; }

        public string DatabaseIGJ { get; set; }
    }
}
