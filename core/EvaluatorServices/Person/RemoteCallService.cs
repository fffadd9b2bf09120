using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace Peltafen.Compliance.EvaluatorServices.Person
{
    /// <summary>
    /// Posts the request as JSON to the service's address and reads the answer.
    /// </summary>
    public class RemoteCallService<T> : IRemoteCallService<T>
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly string url;

        public RemoteCallService(string url)
        {
            this.url = url;
        }

        public T Get(object request, JsonSerializerOptions options)
        {
            using (var response = HttpClient.PostAsJsonAsync(url, request, options).GetAwaiter().GetResult())
                return response.Content.ReadFromJsonAsync<T>(options).GetAwaiter().GetResult();
        }
    }
}
