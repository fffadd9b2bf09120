/*
 * Refreshes the search index of each source in turn, using the main endpoint from that source's
 * settings. Refreshing makes every document indexed so far visible to searches.
 */
using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Nest;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.LdiModule.Interfaces;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// Refreshes the indices of the sources, so that a search sees every document indexed so far.
    /// </summary>
    public class LdiHrService : ILdiHrService, ITransientDependency
    {
        private readonly ElasticSeachSettingsService settingsService;

        public LdiHrService(ElasticSeachSettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        public async Task EjecutarProceso(SourceType[] sources, TipoProceso tipoProceso)
        {
            // Sources are handled one at a time. An empty array does nothing. If a refresh fails,
            // the method throws and later sources are skipped, while the ones before it stay
            // refreshed.
            foreach (var source in sources)
            {
                var endpoint = (await settingsService.GetSettingHrAsync(source)).Main;
                // A new client is built from each source's own endpoint, because sources can point
                // to different clusters and indices.
                var client = endpoint.CreateElasticClient();
                var response = await client.Indices.RefreshAsync(endpoint.Index);
                // The BadGateway error names the process type and the source, and carries the
                // client's debug text.
                if (!response.IsValid)
                    throw new StatusCodeException(System.Net.HttpStatusCode.BadGateway, $"{tipoProceso} {source}: {response.DebugInformation}");
            }
        }
    }
}
