/*
 * Looks up Argentina DC records by document type, number and sexo, and returns an array of
 * PackArgentinaDCDto. The three values and the GafiPack command are posted as JSON to
 * buscarService/buscar/GafiPack. The request carries a header holding the Base64 of the JSON
 * username and password, and SearchPackArgentinaDCConverter reads the reply.
 * GetPackArgentinaDCCuitCuilAsync reuses the same request, so both share the URL, the command and
 * the events. Preparation, gateway and process times are raised as events in that order, each
 * after its phase ends.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Mime;
using System.Text;
using System.Threading.Tasks;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.LdiModule.Search;
using Peltafen.Compliance.LdiModule.Search.Converters;
using Peltafen.Compliance.Serializations;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal sealed class PackArgentinaDCSearchService
    {
        private readonly ExternalServiceEndpoint endpoint;

        public PackArgentinaDCSearchService(ExternalServiceEndpoint endpoint)
        {
            this.endpoint = endpoint;
        }

        #region --- Events ---

        /// <summary>
        /// Evento de preparacion.
        /// </summary>
        public event StopwatchEventHandler PreparationDuration;

        /// <summary>
        /// Evento de comunicacion con la fuente.
        /// </summary> 
        public event StopwatchEventHandler GatewayDuration;

        /// <summary>
        /// Evento de procesamiento.
        /// </summary>        
        public event StopwatchEventHandler ProcessDuration;

        #endregion

        #region --- Pack Argentina DC ---
        public async Task<PackArgentinaDCDto[]> GetPackArgentinaDCAsync(string tipo_documento, string identificacion, string sexo)
        {
            var errors = new ErrorCollection();

            var preparationDuration = Stopwatch.StartNew();

            if (errors.Any())
                throw new ValidationErrorException(errors);

            OnPreparationDuration(preparationDuration);

            // The gateway stopwatch also covers building the URL and the auth header.
            var stopwatchGateway = Stopwatch.StartNew();

            var requestUri = $"{endpoint.GetUrl()}/buscarService/buscar/GafiPack";
            var authenication = new
            {
                username = endpoint.Username,
                password = endpoint.Password
            };

            var authenticationContent = SerializerUtils.Serialize(authenication);
            var authenticationContentBase64String = StringUtils.Base64Encode(authenticationContent);

            using (var httpClient = new HttpClient())
            {
                // TryAddWithoutValidation stores the Base64 value as given, with no scheme,
                // instead of parsing it as a typed Authorization header.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authenticationContentBase64String);

                var body = new
                {
                    tipo_documento = tipo_documento,
                    identificacion = identificacion,
                    sexo = sexo,
                    command = "GafiPack"
                };

                var content = new StringContent(SerializerUtils.Serialize(body), Encoding.UTF8, MediaTypeNames.Application.Json);
                var httpResponseMessage = await httpClient.PostAsync(requestUri, content);

                // A non-success status throws ValidationErrorException carrying the status code,
                // and the gateway and process events are skipped.
                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    errors.Add(new HttpStatusCodeError(httpResponseMessage.StatusCode));

                    throw new ValidationErrorException(errors);
                }

                OnGatewayDuration(stopwatchGateway);

                var stopwatchProcess = Stopwatch.StartNew();

                // The process stopwatch covers reading the body as well as the converter's work.
                var resultJson = await httpResponseMessage.Content.ReadAsStringAsync();

                var asset = JsonConverter.ToObject<PackArgentinaDCDto[]>(converter: new SearchPackArgentinaDCConverter(), json: resultJson);

                OnProcessDuration(stopwatchProcess);

                return asset;
            }
        }

        /// <summary>
        /// Looks up the record of a CUIT or CUIL.
        /// </summary>
        public Task<PackArgentinaDCDto[]> GetPackArgentinaDCCuitCuilAsync(string tipo_documento, string identificacion)
        {
            // The same lookup as the DNI one, with no sexo.
            return GetPackArgentinaDCAsync(tipo_documento, identificacion, null);
        }
        #endregion

        #region --- On Events ---

        /// <summary>
        /// Each helper stops its stopwatch before raising the event, so Elapsed no longer moves;
        /// with no subscriber the call does nothing.
        /// </summary>
        private void OnPreparationDuration(Stopwatch stopwatch)
        {
            stopwatch.Stop();

            PreparationDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
        }

        private void OnGatewayDuration(Stopwatch stopwatch)
        {
            stopwatch.Stop();

            GatewayDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
        }

        private void OnProcessDuration(Stopwatch stopwatch)
        {
            stopwatch.Stop();

            ProcessDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
        }

        #endregion
    }
}
