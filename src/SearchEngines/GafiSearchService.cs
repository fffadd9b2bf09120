/*
 * Fetches the GAFI list from the external source with a GET to buscarService/gafi on the
 * configured endpoint. The request carries a header holding the Base64 of the JSON username and
 * password. A non-success status throws ValidationErrorException carrying the status code;
 * otherwise the body is deserialized into a GafiSearchResult array. Unlike the other lookups, it
 * raises no stopwatch events.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Mime;
using System.Threading.Tasks;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.Serializations;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal class GafiSearchService
    {
        private readonly ExternalServiceEndpoint endpoint;

        public GafiSearchService(ExternalServiceEndpoint endpoint)
        {
            this.endpoint = endpoint;
        }

        #region --- Servicio GAFI ---

        public async Task<GafiSearchResult[]> GetGafiInfoAsync()
        {
            var errors = new ErrorCollection();

            if (errors.Any())
                throw new ValidationErrorException(errors);

            var requestUri = $"{endpoint.GetUrl()}/buscarService/gafi";
            var authenication = new
            {
                username = endpoint.Username,
                password = endpoint.Password
            };

            var authenticationContent = SerializerUtils.Serialize(authenication);
            var authenticationContentBase64String = StringUtils.Base64Encode(authenticationContent);

            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authenticationContentBase64String);

                var httpResponseMessage = await httpClient.GetAsync(requestUri);

                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    errors.Add(new HttpStatusCodeError(httpResponseMessage.StatusCode));

                    throw new ValidationErrorException(errors);
                }

                // The HttpClient is disposed only after the body has been read, because the read
                // is awaited inside the using block.
                return SerializerUtils.Deserialize<GafiSearchResult[]>(await httpResponseMessage.Content.ReadAsStringAsync());
            }

        }

        #endregion
    }
}
