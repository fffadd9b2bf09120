using AutoMapper;
using Peltafen.Compliance.LdiModule.Configuration.Dto;
using Peltafen.Compliance.LdiModule.Dto;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.MultiTenancy.Dto;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The module's object maps, with the value resolvers that fill their members.
    /// </summary>
    public class LdiMapProfile : Profile
    {
        public LdiMapProfile()
        {
            // Host administration: host sources, source kinds, tenants with last usage.
            CreateMap<HostSourceEditInput, HostSource>();
            CreateMap<HostSource, HostSourceEditInput>();
            CreateMap<HostSource, HostSourceListOutput>();
            CreateMap<HostSourceKindEditInput, HostSourceKind>();
            CreateMap<Tenant, TenantWithLastUsageDto>();

            // Tenant configuration: search configurations and their countries.
            CreateMap<SearchConfiguration, SearchConfigurationDto>();
            CreateMap<SearchConfiguration, SearchConfigurationEditInput>();
            CreateMap<SearchConfiguration, SearchConfigurationOption>()
                .ForMember(d => d.Value, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.IsEnabled, o => o.MapFrom(s => s.Enabled));
            CreateMap<HostBulletinsCountry, HostBulletinsCountryDto>();
        }
    }
}
