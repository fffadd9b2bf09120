using System;
using System.Threading;
using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs
{
    internal partial class EcuadorSearchService
    {
        private readonly ExternalServiceEndpoint endpoint;
        private readonly string[] commands;

        /// <summary>
        /// A search through the pack gateway at the endpoint, with the given gateway commands.
        /// </summary>
        public EcuadorSearchService(ExternalServiceEndpoint endpoint, string[] commands)
        {
            this.endpoint = endpoint;
            this.commands = commands;
        }

        /// <summary>
        /// Time taken by the last search.
        /// </summary>
        public TimeSpan Duration { get; private set; }

        public Task<TResult> SearchAsync<TResult>(object terms, Newtonsoft.Json.JsonConverter<TResult> converter, CancellationToken cancellationToken = default)
            where TResult : ISourcesSearchResult, new()
        {
            throw new NotImplementedException("Outside search services");
        }
    }
}
