/*
 * Runs a bulletins search against the external source. The terms are validated, encoded to Base64
 * and posted as JSON with a Base64 Authorization header, and the given converter reads the reply
 * into a SearchBulletinsOutput. Three stopwatch events report the preparation, gateway and
 * processing times in that order. Each is raised only after its phase finishes, so a phase that
 * throws reports nothing for itself or for the phases after it. The terms are validated and
 * encoded as the Ecuador AntecedentesPenalesPack command, and the same command name is sent in the
 * body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Mime;
using System.Text;
using System.Threading.Tasks;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.LdiModule.Search.Converters;
using Peltafen.Compliance.Serializations;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal sealed class BulletinsSearchService
    {
        private readonly ExternalServiceEndpoint endpoint;

        private readonly List<HostBulletinsCountryDto> countries;

        public BulletinsSearchService(ExternalServiceEndpoint endpoint, List<HostBulletinsCountryDto> countries)
        {
            this.endpoint = endpoint;
            this.countries = countries;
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

        #region --- Load Boletines de Prensa ---

        public async Task<Search.SearchBulletinsOutput> SearchAsync(BulletinsSearchTerms terms, SearchBulletinsOutputConverter converter)
        {
            var errors = new ErrorCollection();
            var result = default(Search.SearchBulletinsOutput);

            var preparationDuration = Stopwatch.StartNew();

            // A null converter is rejected before any validation or network work.
            if (converter is null)
            {
                errors.Add(new Error(Resources.PackSearchResourceConverterNotFound));

                throw new ValidationErrorException(errors);
            };

            // Validate adds problems to errors rather than throwing, which is why errors is
            // checked right after.
            RequestContentValidator.Validate(terms, 
                    PackSearchResourceSource.Ecuador, 
                    PackSearchResourceCommand.AntecedentesPenalesPack, errors);

            if (errors.Any())
                throw new ValidationErrorException(errors);

            OnPreparationDuration(preparationDuration);

            // Obtiene el resultado desde la fuente.
            var contentBase64String =
                RequestContentConverter.ToBase64(terms, PackSearchResourceCommand.AntecedentesPenalesPack);

            // Each request gets a fresh Guid appended: for a base url X the post goes to
            // X/buscarService/Buscar/ followed by the new Guid.
            var requestUri = $"{endpoint.GetUrl()}/buscarService/Buscar/";
            var authenication = new
            {
                username = endpoint.Username,
                password = endpoint.Password
            };

            // The Authorization value is the Base64 of the JSON object holding username and
            // password, with no scheme in front of it.
            var authenticationContent = SerializerUtils.Serialize(authenication);
            var authenticationContentBase64String = StringUtils.Base64Encode(authenticationContent);

            var stopwatchGateway = Stopwatch.StartNew();

            using (var httpClient = new HttpClient())
            {
                // TryAddWithoutValidation stores the value as given instead of parsing it as a
                // scheme and parameter.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authenticationContentBase64String);

                var body = new
                {
                    body = contentBase64String,
                    command = "AntecedentesPenalesPack",
                    locale = "es"
                };

                var content = new StringContent(SerializerUtils.Serialize(body), Encoding.UTF8, MediaTypeNames.Application.Json);
                var httpResponseMessage = await httpClient.PostAsync($"{requestUri}{Guid.NewGuid()}", content);

                // A non-success status raises a ValidationErrorException carrying the status code,
                // and the gateway and process events never fire.
                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    errors.Add(new HttpStatusCodeError(httpResponseMessage.StatusCode));

                    throw new ValidationErrorException(errors);
                }

                OnGatewayDuration(stopwatchGateway);

                var stopwatchProcess = Stopwatch.StartNew();

                // The process stopwatch covers reading the body as well as the conversion.
                var resultJson = await httpResponseMessage.Content.ReadAsStringAsync();

                // Convierte el json a un modelo de busqueda.
                result = JsonConverter.ToObject<Search.SearchBulletinsOutput>(converter, resultJson);

                OnProcessDuration(stopwatchProcess);
            }

            return result;
        }

        #endregion

        #region --- OnEvents ---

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
