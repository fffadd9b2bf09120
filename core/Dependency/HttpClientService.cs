using System.Net.Http;
using Abp.Dependency;
using Abp.Threading;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.SearchEngines;
using Peltafen.Compliance.Serializations;

namespace Peltafen.Compliance.Dependency
{
    /// <summary>
    /// Makes the HTTP clients that call a host source.
    /// </summary>
    public class HttpClientService
    {
        public SourceHttpClient CreateForSource(HostSourceDto source, LdiModule.SearchEngines.Packs.Ecuador.Sources.ProcesosPenales.Uri uri)
        {
            return Create(uri.PathAndQuery);
        }

        public SourceHttpClient CreateForSource(HostSourceDto source, LdiModule.SearchEngines.Packs.Ecuador.Sources.ProcesosJudiciales.Uri uri)
        {
            return Create(uri.PathAndQuery);
        }

        /// <summary>
        /// A client for the pack gateway of the settings, signed with its credentials as the gateway expects
        /// them: base64 of {"username","password"}.
        /// </summary>
        private static SourceHttpClient Create(string pathAndQuery)
        {
            ExternalServiceEndpoint endpoint;
            using (var settings = IocManager.Instance.ResolveAsDisposable<LdiExternalServicesSettingsService>())
            {
                endpoint = AsyncHelper.RunSync(() => settings.Object.GetExternalServiceSettings(LdiServiceNames.EcuadorEndpoint));
            }

            var client = new HttpClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization",
                StringUtils.Base64Encode(SerializerUtils.Serialize(new { username = endpoint.Username, password = endpoint.Password })));

            return new SourceHttpClient(client, new System.Uri($"{endpoint.GetUrl()}/{pathAndQuery}"));
        }
    }
}
