/*
 * AutoMapper value resolver that fills the search-engine Hit of an OnLineEvaluationInputMatch by
 * deserializing the JSON text in the EvaluationMatch's Entry with Newtonsoft.Json.
 */
using AutoMapper;
using Newtonsoft.Json;
using Peltafen.Compliance.LdiModule.Evaluations;
using Peltafen.Compliance.LdiModule.Search;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule
{
    internal class OnLineEvaluationInputMatchHitValueResolver : IValueResolver<EvaluationMatch, OnLineEvaluationInputMatch, Hit>
    {
        public Hit Resolve(EvaluationMatch source, OnLineEvaluationInputMatch destination, Hit destMember, ResolutionContext context)
        {
            return JsonConvert.DeserializeObject<SearchEngines.Hit>(source.Entry);
        }
    }
}
