using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Peltafen.Compliance.Dependency
{
    /// <summary>
    /// An HTTP client bound to one request address of a source.
    /// </summary>
    public class SourceHttpClient
    {
        private readonly HttpClient client;
        private readonly System.Uri requestUri;

        public SourceHttpClient(HttpClient client, System.Uri requestUri)
        {
            this.client = client;
            this.requestUri = requestUri;
        }

        public Task<HttpResponseMessage> GetAsync(CancellationToken cancellationToken)
        {
            return client.GetAsync(requestUri, cancellationToken);
        }
    }
}
