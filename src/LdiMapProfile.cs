using AutoMapper;
using System.Linq;
using Peltafen.Compliance.Data.Export;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.Workflows;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The module's object maps, with the value resolvers that fill their members.
    /// </summary>
    public class LdiMapProfile : Profile
    {
        public LdiMapProfile()
        {
            // Batch controls: configurations, schedules, run records, export templates.
            CreateMap<BatchControlConfig, BatchControlConfigDto>()
                .ForMember(d => d.Segment, o => o.MapFrom(s => s.Statement ?? ""))
                .ForMember(d => d.SourceType, o => o.MapFrom(s => s.TipoFuente))
                .ForMember(d => d.SourceKindAlertConfiguration, o => o.MapFrom<BatchControlConfigDtoSourceKindAlertConfigurationValueResolver>());
            CreateMap<BatchControlConfig, BatchControlConfigListDto>();
            CreateMap<BatchControlConfig, BatchControlConfigEditInput>()
                .ForMember(d => d.ConfigId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.Sources, o => o.MapFrom(s => s.SourceKindAlerts.Select(a => new BatchControlSourceInput { HostSourceKindID = a.KindId })))
                .ForMember(d => d.SourceKindAlertConfiguration, o => o.MapFrom<BatchControlConfigEditInputSourceKindAlertConfigurationValueResolver>());
            CreateMap<BatchControlConfigEditInput, BatchControlConfig>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.SourceKindAlerts, o => o.MapFrom<BatchControlConfigSourceKindAlertsValueResolver>());
            CreateMap<BatchControlConfigSchedule, BatchControlConfigScheduleDto>();
            CreateMap<BatchControlConfigSchedule, BatchControlConfigScheduleInput>();
            CreateMap<BatchControlConfigScheduleInput, BatchControlConfigSchedule>();
            CreateMap<BatchControlRecord, BatchControlRecordDto>()
                .ForMember(d => d.BatchSearchConfiguration, o => o.MapFrom<BatchControlRecordDtoBatchSearchConfigurationValueResolver>());
            CreateMap<PersonControlRecord, PersonControlRecordDto>();
            CreateMap<ExportConfiguration, ExportConfigurationDto>();
            CreateMap<ExportConfiguration, ExportConfigurationEditDto>().ReverseMap();
            CreateMap<ExportConfiguration, BatchControlExportConfigurationEditInput>()
                .ForMember(d => d.ExportConfigurationId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.ExportConfiguration, o => o.MapFrom(s => s));
            CreateMap<WorkflowDefinition, WorkflowDefinitionDto>();
        }
    }
}
