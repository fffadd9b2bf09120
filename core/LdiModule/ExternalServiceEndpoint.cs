using System;
using Abp.Domain.Entities;
using Elasticsearch.Net;
using Nest;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Where and how an outside service is reached. Stored rows are found by Slug and lead to the
    /// charged ExternalService; the same shape carries endpoints built from settings.
    /// </summary>
    public class ExternalServiceEndpoint : Entity<int>
    {
        public string Slug { get; set; }

        public int? ExternalServiceId { get; set; }

        public ExternalService ExternalService { get; set; }

        public string Host { get; set; }

        public bool UseSSL { get; set; }

        public int Port { get; set; }

        public string Path { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string ApiKeyName { get; set; }

        public string ApiKeyValue { get; set; }

        /// <summary>
        /// Index searched at this endpoint (search cluster endpoints only).
        /// </summary>
        public string Index { get; set; }

        /// <summary>
        /// The endpoint's address: scheme, host, port (when set) and path, with no trailing slash.
        /// </summary>
        public string GetUrl()
        {
            var url = $"{(UseSSL ? "https" : "http")}://{Host}{(Port > 0 ? $":{Port}" : string.Empty)}";

            return string.IsNullOrWhiteSpace(Path) ? url : $"{url}/{Path.Trim('/')}";
        }

        /// <summary>
        /// A search cluster client for this endpoint, with its API key when one is set.
        /// </summary>
        public IElasticClient CreateElasticClient()
        {
            var connectionSettings = new ConnectionSettings(new SingleNodeConnectionPool(new Uri(GetUrl() + "/")));
            if (!string.IsNullOrEmpty(ApiKeyName))
                connectionSettings.ApiKeyAuthentication(ApiKeyName, ApiKeyValue);
            return new ElasticClient(connectionSettings);
        }
    }
}
