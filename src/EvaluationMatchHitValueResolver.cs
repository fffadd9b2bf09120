/*
 * AutoMapper value resolver that rebuilds the search-engine Hit of an EvaluationMatchDto by
 * deserializing the JSON text in the match's Entry with Newtonsoft.Json, which makes a new Hit on
 * each mapping.
 */
using AutoMapper;
using Newtonsoft.Json;
using Peltafen.Compliance.LdiModule.Evaluations;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule
{
    internal class EvaluationMatchHitValueResolver : IValueResolver<EvaluationMatch, EvaluationMatchDto, Hit>
    {
        public Hit Resolve(EvaluationMatch source, EvaluationMatchDto destination, Hit destMember, ResolutionContext context)
        {
            return JsonConvert.DeserializeObject<SearchEngines.Hit>(source.Entry);
        }
    }
}
