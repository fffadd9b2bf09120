using AutoMapper;
using Peltafen.Compliance.LdiModule.Evaluations;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The module's object maps, with the value resolvers that fill their members.
    /// </summary>
    public class LdiMapProfile : Profile
    {
        public LdiMapProfile()
        {
            // Online evaluations: the matches of the detail screens, with the hit and labels they carry.
            CreateMap<EvaluationMatch, EvaluationMatchDto>()
                .ForMember(d => d.Hit, o => o.MapFrom<EvaluationMatchHitValueResolver>())
                .ForMember(d => d.Labels, o => o.MapFrom<EvaluationMatchLabelsValueResolver>());
        }
    }
}
