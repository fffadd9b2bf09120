/*
 * Runs the two Ecuador pack searches: criminal records and judicial processes. Each search builds
 * its terms, finds the configured source for them, creates an HTTP client with that source's URI,
 * and reads the reply through ReadAsync. That helper throws on a refused call and otherwise parses
 * the body into the result type. A result is marked with status code 200 only after a successful
 * read.
 */
using System.Threading;
using System.Threading.Tasks;
using Abp.Threading;
using Peltafen.Compliance.Dependency;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.LdiModule.SearchEngines.SettingsModels;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    /// <summary>
    /// The Ecuador pack searches of the LDI API.
    /// </summary>
    public static class EcuadorPackSearchEngine
    {
        public static EcuadorAntecedentesPenalesPackSearchResult DoAntecedentesPenales(TSearchEngineSettings settings)
        {
            // Only the identity document number from the settings is sent; Fingerprint is left
            // unset.
            var terms = new EcuadorAntecedentesPenalesPackSearchTerms { Identification = settings.IdentityDocumentNumber };
            var source = InstanceResponsibilities.HostConfigurationService.FindSource(terms);
            var client = InstanceResponsibilities.HttpClientService.CreateForSource(source, new Sources.ProcesosPenales.Uri(terms));

            // RunSync blocks the calling thread until the async read finishes. This lets the
            // method stay synchronous for its callers.
            var result = AsyncHelper.RunSync(() => ReadAsync<EcuadorAntecedentesPenalesPackSearchResult>(client, terms, source));
            // This line runs only after a successful read, because a failed call has already
            // thrown, so 200 is the only status code set here.
            result.StatusCode = 200;

            return result;
        }

        /// <summary>
        /// This does the same as the criminal-record search, but stays async throughout and takes
        /// the identification directly.
        /// </summary>
        public static async Task<EcuadorProcesosJudicialesPackSearchResult> DoProcesosJudicialesAsync(string identification)
        {
            var terms = new EcuadorProcesosJudicialesPackSearchTerms { Identification = identification };
            var source = InstanceResponsibilities.HostConfigurationService.FindSource(terms);
            var client = InstanceResponsibilities.HttpClientService.CreateForSource(source, new Sources.ProcesosJudiciales.Uri(terms));

            var result = await ReadAsync<EcuadorProcesosJudicialesPackSearchResult>(client, terms, source);
            result.StatusCode = 200;

            return result;
        }

        /// <summary>
        /// Calls the source and reads its answer; a refused call throws, as the other gateway searches do.
        /// </summary>
        private static async Task<TResult> ReadAsync<TResult>(SourceHttpClient client, object terms, HostSourceDto source)
            where TResult : ISourcesSearchResult, new()
        {
            // No cancellation token is passed, so the call runs until the client itself ends it.
            var response = await client.GetAsync(CancellationToken.None);

            if (!response.IsSuccessStatusCode)
            {
                // The HTTP status is wrapped in a validation error, so callers receive the
                // gateway's code, for example 404, as an error entry.
                throw new ValidationErrorException(new ErrorCollection { new HttpStatusCodeError(response.StatusCode) });
            }

            // The terms and the source are passed along with the body, so the parsed result can
            // refer back to the search that produced it.
            return (await response.Content.ReadAsStringAsync()).ParseJsonAsSourcesSearchResult<TResult>(terms, source);
        }
    }
}
