/*
 * Declares the module's AutoMapper maps between its entities and their DTOs, list outputs and edit
 * inputs. Members with the same name copy across. Renamed members get an inline MapFrom: Statement
 * goes into Segment, with a null Statement becoming an empty string, and TipoFuente goes into
 * SourceType. Members that need more work are filled by the value resolver classes named in each
 * map. Nothing here runs a mapping; AutoMapper reads these registrations when it builds its
 * configuration from the profile.
 */
using AutoMapper;
using System.Linq;
using Peltafen.Compliance.Data.Export;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.Workflows;
using Peltafen.Compliance.LdiModule.Configuration.Dto;
using Peltafen.Compliance.LdiModule.Dto;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.MultiTenancy.Dto;
using Peltafen.Compliance.LdiModule.Evaluations;
using Peltafen.Compliance.LdiModule.Search;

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
            // Batch controls: configurations, schedules, run records, export templates.
            CreateMap<BatchControlConfig, BatchControlConfigDto>()
                .ForMember(d => d.Segment, o => o.MapFrom(s => s.Statement ?? ""))
                .ForMember(d => d.SourceType, o => o.MapFrom(s => s.TipoFuente))
                .ForMember(d => d.SourceKindAlertConfiguration, o => o.MapFrom<BatchControlConfigDtoSourceKindAlertConfigurationValueResolver>());
            // Only matching names are copied here, so the list DTO gets none of the renames or
            // resolver-filled members of the full DTO map above.
            CreateMap<BatchControlConfig, BatchControlConfigListDto>();
            // Each source kind alert becomes one source input holding only its KindId. For
            // example, a config whose alerts have KindIds 3 and 7 gives two sources, with
            // HostSourceKindID 3 and 7.
            CreateMap<BatchControlConfig, BatchControlConfigEditInput>()
                .ForMember(d => d.ConfigId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.Sources, o => o.MapFrom(s => s.SourceKindAlerts.Select(a => new BatchControlSourceInput { HostSourceKindID = a.KindId })))
                .ForMember(d => d.SourceKindAlertConfiguration, o => o.MapFrom<BatchControlConfigEditInputSourceKindAlertConfigurationValueResolver>());
            // Id is ignored, so mapping an edit input onto a loaded entity leaves the entity's key
            // unchanged. The alert collection is filled by its resolver instead of a name match.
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
            // ReverseMap also registers the edit DTO to entity direction with the same name
            // matching, so one declaration covers both ways.
            CreateMap<ExportConfiguration, ExportConfigurationEditDto>().ReverseMap();
            // The whole entity is mapped into the nested ExportConfiguration member, through
            // whichever registered map fits that member's type, and its Id goes alongside as
            // ExportConfigurationId.
            CreateMap<ExportConfiguration, BatchControlExportConfigurationEditInput>()
                .ForMember(d => d.ExportConfigurationId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.ExportConfiguration, o => o.MapFrom(s => s));
            CreateMap<WorkflowDefinition, WorkflowDefinitionDto>();
            // Host administration: host sources, source kinds, tenants with last usage.
            CreateMap<HostSourceEditInput, HostSource>();
            CreateMap<HostSource, HostSourceEditInput>();
            CreateMap<HostSource, HostSourceListOutput>();
            CreateMap<HostSourceKindEditInput, HostSourceKind>();
            CreateMap<Tenant, TenantWithLastUsageDto>();

            // Tenant configuration: search configurations and their countries.
            CreateMap<SearchConfiguration, SearchConfigurationDto>();
            CreateMap<SearchConfiguration, SearchConfigurationEditInput>();
            // The option's member names differ from the entity's, so Value and IsEnabled are
            // mapped explicitly from Id and Enabled.
            CreateMap<SearchConfiguration, SearchConfigurationOption>()
                .ForMember(d => d.Value, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.IsEnabled, o => o.MapFrom(s => s.Enabled));
            CreateMap<HostBulletinsCountry, HostBulletinsCountryDto>();
            // Online evaluations: the matches of the detail screens, with the hit and labels they carry.
            CreateMap<EvaluationMatch, EvaluationMatchDto>()
                .ForMember(d => d.Hit, o => o.MapFrom<EvaluationMatchHitValueResolver>())
                .ForMember(d => d.Labels, o => o.MapFrom<EvaluationMatchLabelsValueResolver>());
            CreateMap<EvaluationMatch, OnLineEvaluationInputMatch>()
                .ForMember(d => d.Hit, o => o.MapFrom<OnLineEvaluationInputMatchHitValueResolver>())
                .ForMember(d => d.LabelNames, o => o.MapFrom<OnLineEvaluationInputMatchLabelsValueResolver>());
            CreateMap<EvaluationBulletin, EvaluationBulletinDto>()
                .ForMember(d => d.Labels, o => o.MapFrom<EvaluationBulletinLabelsValueResolver>());
        }
    }
}
