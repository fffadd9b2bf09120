/*
 * Fetches the tax information for one tax id from the external source. The id and the
 * InformacionFiscalPack command are posted as JSON to buscarService/buscar/InformacionFiscalPack,
 * with a header holding the Base64 of the JSON username and password. A body that is the literal
 * text empty yields null. Any other body is read into an InformacionFiscalDto by
 * PackEcuadorInformacionFiscalConverter. Preparation, gateway and process times are raised as
 * events in that order, each after its phase ends.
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
    internal sealed class InformacionFiscalSearchService
    {
        private readonly ExternalServiceEndpoint endpoint;

        public InformacionFiscalSearchService(ExternalServiceEndpoint endpoint)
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

        #region --- Servicio Información Fiscal ---

        public async Task<InformacionFiscalDto> GetInformacionFiscalAsync(string idTributaria)
        {
            var errors = new ErrorCollection();

            var preparationDuration = Stopwatch.StartNew();

            if (errors.Any())
                throw new ValidationErrorException(errors);

            OnPreparationDuration(preparationDuration);

            // The gateway stopwatch starts before the URL and the auth header are built, so that
            // work counts as gateway time.
            var stopwatchGateway = Stopwatch.StartNew();

            var requestUri = $"{endpoint.GetUrl()}/buscarService/buscar/InformacionFiscalPack";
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
                    idTributaria = idTributaria,
                    command = "InformacionFiscalPack"
                };

                var content = new StringContent(SerializerUtils.Serialize(body), Encoding.UTF8, MediaTypeNames.Application.Json);
                var httpResponseMessage = await httpClient.PostAsync(requestUri, content);

                // A non-success status throws ValidationErrorException carrying the status code,
                // and neither the gateway nor the process event fires.
                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    errors.Add(new HttpStatusCodeError(httpResponseMessage.StatusCode));

                    throw new ValidationErrorException(errors);
                }

                OnGatewayDuration(stopwatchGateway);

                // The process stopwatch covers reading the body as well as the empty check or the
                // conversion.
                var stopwatchProcess = Stopwatch.StartNew();
                var resultJson = await httpResponseMessage.Content.ReadAsStringAsync();
                // The comparison is exact and case-sensitive on the raw body. A reply of empty
                // matches, while a quoted JSON string or a body with surrounding whitespace goes
                // to the converter instead.
                if ("empty" == resultJson)
                {
                    var infoFiscalDto = new InformacionFiscalDto()
                    {
                        Id = "0000000000-1",
                        Titulo = "Información Fiscal",
                        Identificación = "0000000000",
                        RazonSocial = "CONTRIBUYENTE DE EJEMPLO",
                        Location = null,
                        Internal = false,
                        IdFuente = "0000000000-1",
                        Score = 5.5F
                    };

                    var extraData = new InformacionFiscalExtraDataDto
                    {
                        ActualizacionRegistroUnico = new DateTime(),
                        Ciudad = null,
                        Celular = null,
                        CodigoCanton = "-1",
                        Domicilio = "CALLE DE EJEMPLO 123",
                        EstadoContribuyente = "ACTIVO",
                        FechaInicioActividad = new DateTime(),
                        FechaActualizacion = new DateTime(),
                        FechaCierre = new DateTime(),
                        RepresentanteLegal = "",
                        RhUltimaFechaProceso = new DateTime(),
                        RhUltimaObligacion = "",
                        RhUltimoEstadoProceso = "",
                        RucDerivados = "",
                        RucRepresentanteLegal = "",
                    };

                    infoFiscalDto.SetExtraData(extraData);
                    
                    // The process event fires on this path too, so a caller sees all three events
                    // whether or not the id was found; callers must handle a null result.
                    OnProcessDuration(stopwatchProcess);

                    // The source has no record of the tax id: no data, never the sample record above.
                    return null;
                }
                else
                {
                    var asset = JsonConverter.ToObject<InformacionFiscalDto>(converter: new PackEcuadorInformacionFiscalConverter(), json: resultJson);

                    OnProcessDuration(stopwatchProcess);

                    return asset;
                }
            }
        }

        #endregion

        #region --- On Events ---

        /// <summary>
        /// Each helper stops the given stopwatch before raising the event, so the reported Elapsed
        /// is frozen; with no subscriber the call does nothing.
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
