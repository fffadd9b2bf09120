/*
 * Runs two Ecuador searches that share one shape. Each validates the terms, finds the configured
 * source, builds the source-specific URI and an HTTP client for it, sends a GET, and parses the
 * JSON body into a typed result built from the terms and source. Every failure found before
 * parsing is returned as a result carrying errors rather than thrown. Stage timings go to the
 * StopwatchLoggerService through PreparationEnd, GatewayEnd and ProcessEnd, in that order, all on
 * one stopwatch per call. The three public events only forward add and remove to that service's
 * events of the same name, so handlers attach to the service directly.
 */
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peltafen.Compliance.Dependency;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs
{
    internal partial class EcuadorSearchService
    {
        public event StopwatchEventHandler PreparationDuration
        {
            add => InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.PreparationDuration += value;
            remove => InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.PreparationDuration -= value;
        }

        public event StopwatchEventHandler GatewayDuration
        {
            add => InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.GatewayDuration += value;
            remove => InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.GatewayDuration -= value;
        }

        public event StopwatchEventHandler ProcessDuration
        {
            add => InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.ProcessDuration += value;
            remove => InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.ProcessDuration -= value;
        }

        /// <summary>
        /// Takes terms holding a fingerprint and an identification. The cancellation token is
        /// passed to the HTTP request only.
        /// </summary>
        public async Task<EcuadorAntecedentesPenalesPackSearchResult> SearchAntecedentesPenalesAsync(EcuadorAntecedentesPenalesPackSearchTerms terms, CancellationToken cancellationToken = default)
        {
            Error error;
            ErrorCollection errors = new ErrorCollection();

            // Both checks run before anything returns, so input missing both values yields two
            // errors. Null, empty and whitespace-only values all count as missing.
            if (string.IsNullOrWhiteSpace(terms.Fingerprint))
            {
                error = new LdiModuleError(SourceError.Common.InvalidOrEmptyFingerPrint);
                errors.Add(error);
            }

            if (string.IsNullOrWhiteSpace(terms.Identification))
            {
                error = new LdiModuleError(SourceError.Common.EmptyIdentification);
                errors.Add(error);
            }

            // The search returns here before any source lookup or request is made.
            if (errors.Any())
            {
                var failedResult = new EcuadorAntecedentesPenalesPackSearchResult();
                failedResult.Errors = new ErrorCollection(errors);

                return failedResult;
            }

            var stopwatch = new Stopwatch();
            // The source found here is used twice: to build the client and again when parsing the
            // response.
            var source = InstanceResponsibilities.HostConfigurationService.FindSource(terms);
            var uri = new Ecuador.Sources.ProcesosPenales.Uri(terms);
            var client = InstanceResponsibilities.HttpClientService.CreateForSource(source, uri);

            // Marks the end of preparation; the request follows immediately.
            InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.PreparationEnd(stopwatch);

            // No exception handling surrounds the request or the parsing, so exceptions from them
            // reach the caller.
            var response = await client.GetAsync(cancellationToken);

            InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.GatewayEnd(stopwatch);

            // The errors collection is always empty at this point, because the validation branch
            // returned otherwise. A failed status therefore yields exactly one ResponseNotSuccess
            // error. ProcessEnd is not reached on this path.
            if (!response.IsSuccessStatusCode)
            {
                error = new LdiModuleError(SourceError.Common.ResponseNotSuccess);
                errors.Add(error);

                var failedResult = new EcuadorAntecedentesPenalesPackSearchResult();
                failedResult.Errors = new ErrorCollection(errors);

                return failedResult;
            }

            // ProcessEnd is called only after parsing, so the process timing covers reading and
            // converting the body.
            var json = await response.Content.ReadAsStringAsync();
            var result = json.ParseJsonAsSourcesSearchResult<EcuadorAntecedentesPenalesPackSearchResult>(terms, source);

            InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.ProcessEnd(stopwatch);

            return result;
        }

        /// <summary>
        /// Same steps and error rules as SearchAntecedentesPenalesAsync. Only the URI type and the
        /// result type differ.
        /// </summary>
        public async Task<EcuadorProcesosJudicialesPackSearchResult> SearchProcesosJudicialesAsync(EcuadorProcesosJudicialesPackSearchTerms terms, CancellationToken cancellationToken = default)
        {
            Error error;
            ErrorCollection errors = new ErrorCollection();

            if (string.IsNullOrWhiteSpace(terms.Fingerprint))
            {
                error = new LdiModuleError(SourceError.Common.InvalidOrEmptyFingerPrint);
                errors.Add(error);
            }

            if (string.IsNullOrWhiteSpace(terms.Identification))
            {
                error = new LdiModuleError(SourceError.Common.EmptyIdentification);
                errors.Add(error);
            }

            if (errors.Any())
            {
                var failedResult = new EcuadorProcesosJudicialesPackSearchResult();
                failedResult.Errors = new ErrorCollection(errors);

                return failedResult;
            }

            var stopwatch = new Stopwatch();
            var source = InstanceResponsibilities.HostConfigurationService.FindSource(terms);
            var uri = new Ecuador.Sources.ProcesosJudiciales.Uri(terms);
            var client = InstanceResponsibilities.HttpClientService.CreateForSource(source, uri);

            InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.PreparationEnd(stopwatch);

            var response = await client.GetAsync(cancellationToken);

            InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.GatewayEnd(stopwatch);

            // Reached after GatewayEnd, so a failed status still has its gateway timing reported.
            if (!response.IsSuccessStatusCode)
            {
                error = new LdiModuleError(SourceError.Common.ResponseNotSuccess);
                errors.Add(error);

                var failedResult = new EcuadorProcesosJudicialesPackSearchResult();
                failedResult.Errors = new ErrorCollection(errors);

                return failedResult;
            }

            var json = await response.Content.ReadAsStringAsync();
            var result = json.ParseJsonAsSourcesSearchResult<EcuadorProcesosJudicialesPackSearchResult>(terms, source);

            InstanceResponsibilities.EcuadorSearchServiceResponsibilities
                .StopwatchLoggerService.ProcessEnd(stopwatch);

            return result;
        }
    }
}
