/*
 * Exposes two HTTP POST searches over the Ecuador pack source, SearchAntecedentesPenales and
 * SearchProcesosJudiciales. Each call opens a usage record for the tenant and service name, reads
 * the shared Ecuador endpoint settings, builds a one-command EcuadorSearchService, wires its three
 * stopwatch events to OnStopwatchEvent and runs SearchAsync with the matching converter. The
 * service's Duration is copied onto the result before it is returned. Failures are logged and
 * rethrown, and the usage record is completed on every path.
 */
using System;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Configuration;
using Abp.MultiTenancy;
using Microsoft.AspNetCore.Mvc;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.LdiModule.Search.Converters;
using Peltafen.Compliance.LdiModule.ServicesUsages.Rules;
using Peltafen.Compliance.LdiModule.SearchEngines;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.Converters;
using Peltafen.Compliance.SettingsModels;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// ABP lets a caller through with either of the two permissions unless RequireAllPermissions is
    /// set on the attribute.
    /// </summary>
    [AbpAuthorize("Ldi.Tenant.Ui", "Ldi.Tenant.Ui.Search")]
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class LdiPackEcuadorApplicationService : LdiApplicationServiceBase,
        ILdiPackEcuadrApplicaionService
    {
        #region --- Service Antecedentes Penales ---

        [HttpPost]
        public async Task<EcuadorAntecedentesPenalesPackSearchResult> SearchAntecedentesPenales(
            EcuadorAntecedentesPenalesPackSearchTerms input)
        {
            // Inicializa y establece el nombre del código de configuración
            var packServiceUsage = ServiceUsages.Initialize(AbpSession.TenantId, LdiServiceNames.EcuadorAntecedentesPenales);

            try
            {
                // Establece el rastreo de éxito en la invocación de servicio
                packServiceUsage.SetIsSuccessSearch(true);


                var endpoint = await _ldiExternalServicesSettingsService.GetExternalServiceSettings(LdiServiceNames.EcuadorEndpoint);

                var ecuadorSearchService = new EcuadorSearchService(endpoint, commands: new string[]
                {
                    "AntecedentesPenalesPack"
                });

                // Handlers are attached before SearchAsync so the preparation, gateway and process
                // timings of this call all reach OnStopwatchEvent; a new service per call means no
                // handler is ever attached twice.
                ecuadorSearchService.PreparationDuration += OnStopwatchEvent;
                ecuadorSearchService.GatewayDuration += OnStopwatchEvent;
                ecuadorSearchService.ProcessDuration += OnStopwatchEvent;

                var result = await ecuadorSearchService.SearchAsync(input, new SearchAntecedentesPenalesConverter());

                // Duration is read from the search service after it finishes, so the result
                // carries the time measured for this call.
                result.Duration = ecuadorSearchService.Duration;

                // Establecer la disponibilidad del servicio
                packServiceUsage.SetAvailability(Resources.Successful);


                return result;
            }
            catch (Exception ex)
            {
                // Every failure, whether validation or HTTP, is logged with its message before it
                // leaves the method.
                Logger.Error(ex.Message, ex);

                throw ex;
            }
            finally
            {
                // Completa el rastreo de éxito y duración en la invocación de servicio 
                packServiceUsage.Complete();
            }
        }

        #endregion

        #region --- Service Procesos Judiciales ---

        [HttpPost]
        public async Task<EcuadorProcesosJudicialesPackSearchResult>
            SearchProcesosJudiciales(EcuadorProcesosJudicialesPackSearchTerms input)
        {
            // Inicializa y establece el nombre del código de configuración
            var packServiceUsage = ServiceUsages.Initialize(AbpSession.TenantId, LdiServiceNames.EcuadorProcesosJudiciales);

            try
            {
                // Establece el rastreo de éxito en la invocación de servicio
                packServiceUsage.SetIsSuccessSearch(true);

                // Both searches use the same EcuadorEndpoint settings; only the command string,
                // the converter and the usage service name differ, so a change to one search
                // usually belongs in the other too.
                var endpoint = await _ldiExternalServicesSettingsService.GetExternalServiceSettings(LdiServiceNames.EcuadorEndpoint);

                var ecuadorSearchService = new EcuadorSearchService(endpoint, commands: new string[]
                {
                    "ProcesosJudicialesPack"
                });

                ecuadorSearchService.PreparationDuration += OnStopwatchEvent;
                ecuadorSearchService.GatewayDuration += OnStopwatchEvent;
                ecuadorSearchService.ProcessDuration += OnStopwatchEvent;

                var result = await ecuadorSearchService.SearchAsync(input, new SearchProcesosJudicialesConverter());

                result.Duration = ecuadorSearchService.Duration;

                // Establecer la disponibilidad del servicio
                packServiceUsage.SetAvailability(Resources.Successful);


                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);

                throw ex;
            }
            finally
            {
                // Completa el rastreo de éxito y duración en la invocación de servicio 
                packServiceUsage.Complete();
            }
        }
        #endregion
    }
}
