using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Threading.Tasks;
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
            throw new NotImplementedException("Batch controls");
        }

        /// <summary>
        /// The host sources the control's people are evaluated against, with their evaluators.
        /// </summary>
        public Task<List<HostSource>> ToHostHespeDatasSources(Func<string, string> localize)
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
