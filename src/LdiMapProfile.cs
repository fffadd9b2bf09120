using AutoMapper;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The module's object maps, with the value resolvers that fill their members.
    /// </summary>
    public class LdiMapProfile : Profile
    {
        public LdiMapProfile()
        {
            // Batch alerts
            CreateMap<SourceKindBatchControlAlert, SourceKindBatchControlAlertDto>()
                .ForMember(d => d.Configuration, o => o.MapFrom<SourceKindBatchControlAlertDtoConfigurationValueResolver>());
            CreateMap<SourceKindBatchControlAlertAttachment, SourceKindBatchControlAlertAttachmentDto>();
        }
    }
}
