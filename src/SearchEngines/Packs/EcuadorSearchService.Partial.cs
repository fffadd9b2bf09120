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

        /// <summary>
        /// Runs the search the terms are for; the converter reads the answer of that search.
        /// </summary>
        public async Task<TResult> SearchAsync<TResult>(object terms, Newtonsoft.Json.JsonConverter<TResult> converter, CancellationToken cancellationToken = default)
            where TResult : ISourcesSearchResult, new()
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            ISourcesSearchResult result = terms switch
            {
                EcuadorAntecedentesPenalesPackSearchTerms antecedentesPenales => await SearchAntecedentesPenalesAsync(antecedentesPenales, cancellationToken),
                EcuadorProcesosJudicialesPackSearchTerms procesosJudiciales => await SearchProcesosJudicialesAsync(procesosJudiciales, cancellationToken),
                _ => throw new ArgumentException($"No Ecuador pack search takes {terms?.GetType().Name}.", nameof(terms))
            };

            Duration = stopwatch.Elapsed;

            return result.Result<TResult>();
        }
    }
}
