using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Evaluators.PersonEvaluator;
using Peltafen.Compliance.Evaluators.PersonEvaluator.Inputs;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Data.Export;
using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// A batch control: which segment of people is evaluated against which source, when, and how
    /// its runs are exported and alerted.
    /// </summary>
    public class BatchControlConfig : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsSystem { get; set; }
        public bool IsConfigurationComplete { get; set; }
        public int ControlKind { get; set; }
        public DateTime AvailableFrom { get; set; }
        public DateTime? AvailableUntil { get; set; }
        public SourceType TipoFuente { get; set; }
        public TipoProcesoBatch TipoProcesoBatch { get; set; }
        public DateTime? FromDate { get; set; }
        public string Statement { get; set; }
        public long SegmentId { get; set; }
        public int ListaIntegridad { get; set; }
        public bool ActiveOnly { get; set; }

        public long? ExportConfigurationId { get; set; }
        [ForeignKey(nameof(ExportConfigurationId))]
        public virtual ExportConfiguration BatchControlExportConfiguration { get; set; }

        public BatchControlConfigSchedule BatchControlSchedule { get; set; }

        public virtual ICollection<SourceKindBatchControl> SourceKindAlerts { get; set; } = new List<SourceKindBatchControl>();

        /// <summary>
        /// The segment fields the control works on.
        /// </summary>
        public IEnumerable<SegmentDto> GetControlFieldSet()
        {
            return new[] { new SegmentDto { Id = SegmentId } };
        }

        /// <summary>
        /// The host sources the control's people are evaluated against, with their evaluators.
        /// </summary>
        public async Task<List<HostSource>> ToHostHespeDatasSources(Func<string, string> localize)
        {
            // The people are read from the source of the control's type, a person data (Hespe2)
            // source whose settings the job loads by that type; enabled sources are searched by
            // the evaluator of their type.
            var sources = new List<HostSource>
            {
                new HostSource
                {
                    Name = TipoFuente.ToString(),
                    FriendlyName = localize(TipoFuente.ToString()),
                    Enabled = true,
                    Type = SourceType.Hespe2,
                    HostType = TipoFuente.ToString(),
                    Evaluator = TipoFuente,
                    StartFrom = FromDate,
                    QueryExtention = new PartialPersonQueryParamExtention { ReferencedIndex = TipoFuente.ToString() },
                    List1Evaluator = new List1Evaluator()
                }
            };
            using (var kinds = IocManager.Instance.ResolveAsDisposable<IRepository<SourceKindBatchControl, long>>())
            using (var hostSources = IocManager.Instance.ResolveAsDisposable<IRepository<HostSource>>())
            {
                var kindIds = await kinds.Object.GetAll().Where(k => k.BatchControlConfigId == Id).Select(k => k.KindId).ToListAsync();
                foreach (var source in await hostSources.Object.GetAll().Where(s => kindIds.Contains(s.KindId) && (s.TenantId == null || s.TenantId == TenantId)).ToListAsync())
                {
                    source.Type = SourceType.List1;
                    source.HostType = source.Name;
                    source.Evaluator = source.Enabled ? source.Type : null;
                    sources.Add(source);
                }
            }
            return sources;
        }
    }
}
